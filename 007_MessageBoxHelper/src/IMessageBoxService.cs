using System;
using System.Windows;

namespace MessageBoxHelper
{
    public interface IMessageBoxService
    {
        bool Show(
            string titleKey,
            string messageKey,
            string questionKey = null,
            MessageBoxButton buttons = MessageBoxButton.OK,
            MessageBoxFlag flags = MessageBoxFlag.None,
            string customCaptionKey = null,
            Func<bool?> customCallback = null,
            params object[] fmtArgs);
        void ShowException(object ex);
    }

    /// <summary>
    /// Flags attribute lets IsErrorOrWarning and IsNegativeConfirmation combine; values stay
    /// distinct powers of two.
    /// </summary>
    [Flags]
    public enum MessageBoxFlag
    {
        None = 0,
        IsErrorOrWarning = 1,
        IsNegativeConfirmation = 2
    }
}
