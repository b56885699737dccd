/*
 * Shows a modal dialog owned by the WPF main window, with a translated title, message, optional
 * question and optional custom caption, and returns whether the user confirmed. While the dialog
 * is open, the main window view model's ShowDialog flag is true. ShowException only logs what it
 * receives and shows no dialog.
 */
using System;
using System.Windows;
using AbDefault;
using AbLog.Commons.Interfaces;
using MessageBoxHelper;
using WashAndGo.View.Controls.Icons;
using WashAndGo.View.Dialogs;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo.Services
{
    /// <summary>
    ///     Implementation of <see cref="IMessageBoxService"/>
    /// </summary>
    public class MessageBoxService : IMessageBoxService
    {
        /// <summary>
        /// Used only to reach MainWindowViewModel, whose ShowDialog flag brackets every dialog.
        /// </summary>
        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
        private readonly IAbLog _log;

        public MessageBoxService(WashAndGoBaseViewModel washAndGoBaseViewModel, IAbLog log)
        {
            _washAndGoBaseViewModel = washAndGoBaseViewModel;
            _log = log;
        }

        public bool Show(string titleKey, string messageKey, string questionKey = null,
            MessageBoxButton buttons = MessageBoxButton.OK,
            MessageBoxFlag flags = default(MessageBoxFlag), string customCaptionKey = null,
            Func<bool?> customCallback = null, params object[] fmtArgs)
        {
            var title = AbstractApplication.Language.GetTranslation(titleKey);
            var message = AbstractApplication.Language.GetTranslation(messageKey);
            var question = questionKey != null ? AbstractApplication.Language.GetTranslation(questionKey) : null;
            var customCaption =
                customCaptionKey != null ? AbstractApplication.Language.GetTranslation(customCaptionKey) : null;

            // A params array called with no extra arguments is empty, not null, so formatting
            // still runs. An unset custom caption then becomes an empty string rather than null,
            // while a missing title or question stays null.
            if (fmtArgs != null)
            {
                title = title != null ? string.Format(title, fmtArgs) : null;
                message = string.Format(message, fmtArgs);
                question = question != null ? string.Format(question, fmtArgs) : null;
                customCaption = string.Format(customCaption ?? string.Empty, fmtArgs);
            }

            var result = false;
            // Set before the dialog is built and cleared in the finally block, so the flag is
            // reset even if building or showing the dialog throws.
            _washAndGoBaseViewModel.MainWindowViewModel.ShowDialog = true;
            try
            {
                _log?.Info($"Dialog: [{title}] {message} {question} [{buttons}]");

                var generalDialog = new GeneralDialog(buttons, flags)
                {
                    Owner = Application.Current.MainWindow,
                    Title = title,
                    Message = message,
                    Question = question,
                    CustomCaption = customCaption,
                    CustomCallback = customCallback,
                    Icon = new FehlerbesenIcon {Width = 43.0, Height = 60.0},
                };
                // ShowDialog returns a nullable bool; a null result counts as false, the same as a
                // cancel.
                result = generalDialog.ShowDialog().GetValueOrDefault();
            }
            finally
            {
                _washAndGoBaseViewModel.MainWindowViewModel.ShowDialog = false;
            }

            return result;
        }

        /// <summary>
        /// Takes an object so that non-Exception values can also be passed; these are logged
        /// through their string form without a stack trace.
        /// </summary>
        public void ShowException(object ex)
        {
            if (ex is Exception exception)
            {
                _log?.Error("An unexpexted error occurred.", exception);
                return;
            }

            _log?.Error($"Unexpected error: {ex}");
        }
    }
}
