// Stand-in for the maker's AbLog library (not in this tree): the logging interface the program calls.
using System;

namespace AbLog.Commons.Interfaces
{
    public interface IAbLog
    {
        void Fatal(string message, Exception exception = null);
        void Fatal(Exception exception);
        void Error(string message, Exception exception = null);
        void Error(Exception exception);
        void Warn(string message, Exception exception = null);
        void Info(string message, Exception exception = null);
        void Debug(string message, Exception exception = null);
    }
}
