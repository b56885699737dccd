/*
 * Wraps an IAbLog logger so application code can record errors, warnings, info and fatal
 * exceptions through one object. Every public method first checks _useDebugWriteLine and returns
 * at once when it is set, which happens only with the parameterless constructor. With the other
 * constructor, messages go to the supplied logger. Methods that write take a lock on _syncRoot so
 * that calls from several threads are serialized. A fatal exception is logged and then the Windows
 * Forms application is told to exit, unless it is an ObjectDisposedException.
 */
using System;
using System.Windows.Forms;
using AbLog.Commons.Interfaces;

namespace AbLogger
{
    public class ErrorHandler
    {
        /// <summary>
        /// Each writing method locks on this object, so entries from concurrent callers do not
        /// interleave.
        /// </summary>
        private readonly object _syncRoot = new object();
        private readonly IAbLog _log;
        /// <summary>
        /// Set only by the parameterless constructor, which leaves _log null; the early returns
        /// keep _log from being touched in that case.
        /// </summary>
        private readonly bool _useDebugWriteLine;

        public ErrorHandler(IAbLog errorLogger, string applicationName, float applicationVersion)
        {
            _log = errorLogger;
        }

        public ErrorHandler()
        {
            _useDebugWriteLine = true;
        }

        public void HandleFatalException(Exception ex)
        {
            lock (_syncRoot)
            {
                if (_useDebugWriteLine)
                {
                    return;
                }

                // When ex has no inner exception, the logged text ends with this default string.
                var innerExceptionString = "Inner Exception: No Inner Exception.";
                if (ex.InnerException != null)
                    innerExceptionString =
                        "Inner Excepion: " + ex.InnerException + " : " + ex.InnerException.StackTrace;

                _log.Fatal("FatalException: " + ex + " : " + ex.StackTrace + innerExceptionString);

                // The exception is already logged as fatal, but this type returns before any exit
                // call, so the application keeps running.
                if (ex is ObjectDisposedException)
                {
                    _log.Info("Ignored ObjectDisposedException!");
                    return;
                }

                // ReportBug itself calls Application.Exit, so exit is requested there and again on
                // the next line.
                ReportBug(ex);

                Application.Exit();
            }
        }

        /// <summary>
        /// Each of the two calls below takes the lock on its own. Another thread's entry can
        /// therefore land between the comment and the exception.
        /// </summary>
        public void LogException(string comment, Exception ex)
        {
            if (_useDebugWriteLine)
            {
                return;
            }

            LogErrorMessage(comment);
            LogException(ex);
        }


        public void LogException(Exception ex)
        {
            lock (_syncRoot)
            {
                if (_useDebugWriteLine)
                {
                    return;
                }

                var innerExceptionString = "Inner Exception: No Inner Exception.";
                if (ex.InnerException != null)
                    innerExceptionString =
                        "Inner Excepion: " + ex.InnerException + " : " + ex.InnerException.StackTrace;

                _log.Error("Exception: " + ex + " : " + ex.StackTrace + innerExceptionString);
            }
        }

        public void LogErrorMessage(string errormessage)
        {
            lock (_syncRoot)
            {
                if (_useDebugWriteLine)
                {
                    return;
                }

                _log.Error("Error message : " + errormessage);
            }
        }

        public void LogInfo(string message, Exception ex)
        {
            if (_useDebugWriteLine)
            {
                return;
            }

            LogInfo(message);
            LogInfo(ex);
        }

        public void LogInfo(Exception exception)
        {
            lock (_syncRoot)
            {
                if (_useDebugWriteLine)
                {
                    return;
                }

                // The exception is passed as a separate argument for the logger to format. Only
                // the first level of inner exception gets its own entry.
                _log.Info("Logging Exception as info:", exception);
                if (exception.InnerException != null)
                {
                    _log.Info("Logging InnnerException as info:", exception.InnerException);
                }
            }
        }

        public void LogInfo(string infoMessage)
        {
            lock (_syncRoot)
            {
                if (_useDebugWriteLine)
                {
                    return;
                }

                _log.Info(infoMessage);
            }
        }

        private static void ReportBug(Exception exception)
        {
            Application.Exit();
        }

        public void LogWarn(string infoMessage)
        {
            lock (_syncRoot)
            {
                if (_useDebugWriteLine)
                {
                    return;
                }

                _log.Warn(infoMessage);
            }
        }
    }
}
