using System.Windows;
using System.Windows.Controls;
using AbGui.Controls.Dialogs.AbMessageBox;
using AbLog.Commons.Interfaces;
using WashAndGo.Api;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo.Services
{
    /// <summary>
    /// Restores a backup through the restore dialog, where the user picks the target (the original
    /// place or a folder), enters the password of a protected backup and follows the progress.
    /// </summary>
    public static class RestoreService
    {
        public static void PerformRestore(CleanProtocol protocol, IAbLog log)
        {
            var restoreViewModel = new BackupRestoreViewModel(protocol, log);
            // The dialog's look is the data template of BackupRestoreViewModel; the view model
            // closes the dialog through ButtonClicked.
            var content = new ContentControl { Content = restoreViewModel, DataContext = restoreViewModel };
            AbMessageBox.ShowInternal(content, null, MessageBoxButton.OK, null, null, null, null, false, null, null, true);
        }

        /// <summary>
        /// A protocol of the newer format: the dialog gets the protocol's backup, time and password
        /// flag.
        /// </summary>
        public static void PerformRestore(ProtocolViewModel protocolViewModel, IAbLog log)
        {
            var protocol = new CleanProtocol
            {
                BackupFile = protocolViewModel.BackupUri?.LocalPath,
                Time = protocolViewModel.Time,
                HasUserDefinedPassword = protocolViewModel.IsPasswordProtected
            };
            PerformRestore(protocol, log);
        }
    }
}
