// Stand-in for the maker's AbLog library (not in this tree): a logger that appends to a text file.
using System;
using System.IO;
using AbLog.Commons.Interfaces;

namespace AbLog
{
    public class FileLog : IAbLog
    {
        private readonly object _lock = new object();

        public FileLog(string logFile)
        {
            LogFile = logFile;
            var folder = Path.GetDirectoryName(Path.GetFullPath(logFile));
            Directory.CreateDirectory(folder);
        }

        public string LogFile { get; }

        public void Fatal(string message, Exception exception = null) => Write("FATAL", message, exception);
        public void Fatal(Exception exception) => Write("FATAL", exception?.Message, exception);
        public void Error(string message, Exception exception = null) => Write("ERROR", message, exception);
        public void Error(Exception exception) => Write("ERROR", exception?.Message, exception);
        public void Warn(string message, Exception exception = null) => Write("WARN", message, exception);
        public void Info(string message, Exception exception = null) => Write("INFO", message, exception);
        public void Debug(string message, Exception exception = null) => Write("DEBUG", message, exception);

        private void Write(string level, string message, Exception exception)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss,fff} {level} {message}{(exception == null ? "" : Environment.NewLine + exception)}{Environment.NewLine}";
            lock (_lock)
            {
                File.AppendAllText(LogFile, line);
            }
        }
    }
}
