using System;
using AbDefault;
using AbLog.Commons.Interfaces;
using AbLogger;

namespace WashAndGo.Legacy
{
    public static class Log
    {
        static ErrorHandler _errorHandler;

        /// <summary>
        /// Central error handler.
        /// </summary>
        public static ErrorHandler ErrorHandler => _errorHandler;

        /// <summary>
        /// The program's log.
        /// </summary>
        public static IAbLog Logger => AbstractApplication.Log;

        /// <summary>
        /// Init logging mechanism
        /// </summary>
        internal static void InitLogging()
        {
            // Old logs are rotated before log4net is configured, so the rotation runs before the
            // appender is set up; three compressed generations are kept.
            LogCompress.CompressAndCleanup(3, AbstractApplication.AppInformation.AppName);
            //Init logging mechanism
            log4net.Config.XmlConfigurator.Configure();

            // The version is narrowed to float for the error handler.
            _errorHandler = new ErrorHandler(AbstractApplication.Log, AbstractApplication.AppInformation.AppName, (float)AbstractApplication.AppInformation.Version);
        }
    }
}
