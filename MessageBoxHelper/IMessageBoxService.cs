/*
 * Declares a message-box service contract, plus combinable option bits that callers pass to Show
 * alongside resource keys and buttons.
 */
using System;
using System.Windows;

namespace MessageBoxHelper
{
    public interface IMessageBoxService
    {
        bool Show(
            string titleKey = null,
            string message = null,
            string questionKey = null,
            MessageBoxButton buttons = MessageBoxButton.OK,
            MessageBoxFlag flags = MessageBoxFlag.None,
            string customCaptionKey = null,
            Func<bool?> customCallback = null,
            params object[] arguments);
        void ShowException(object ex);
    }

    /// <summary>
    /// Values are distinct powers of two, so they combine by OR: Error | ButtonCancel gives 8 + 64
    /// = 72.
    /// </summary>
    [Flags]
    public enum MessageBoxFlag
    {
        None = 0,
        IsErrorOrWarning = 1,
        IsNegativeConfirmation = 2,
        Ok = 4,
        Error = 8,
        Warning = 16,
        Question = 32,
        ButtonCancel = 64
    }
}
