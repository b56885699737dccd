/*
 * Backs the backup settings screen. Each property reads and writes App.Settings directly and saves
 * at once, so there is no local copy to keep in step. Turning password protection on does not set
 * the flag itself: it opens a dialog, and only the dialog's result callback sets
 * ProtectBackupWithPassword and stores the encrypted repeated password. Turning protection off
 * clears the flag at once. Changing the backup directory makes the backups list reload from the
 * new folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbDefault;
using AbGui.Controls.Dialogs.AbMessageBox;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using WashAndGo.Helper;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Model.Enums;
using WashAndGo.View.Controls;
using WashAndGo.View.Dialogs;

namespace WashAndGo.ViewModel.ViewModels
{
    public class BackupSettingsViewModel : BaseViewModel
    {
        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
        /// <summary>
        /// Kept in a field so the result callback can read the password after the dialog has
        /// closed; it is replaced each time the dialog opens.
        /// </summary>
        private EnterBackupPassordDialogViewModel _enterBackupPassordDialogViewModel;

        /// <summary>
        /// The three option lists hold every value of their enum, in declaration order.
        /// </summary>
        public List<ReportFileType> ReportFileTypes { get; set; }
        public List<MaxBackupSize> MaxBackupSize { get; set; }
        public List<KeepFileTime> KeepFileTime { get; set; }
        public ReportFileType SelectedReportFileType
        {
            get => App.Settings.SelectedExportFileType;
            set
            {
                App.Settings.SelectedExportFileType = value;
                App.Settings.Save();
                InvokePropertyChanged(nameof(SelectedReportFileType));
            }
        }
        public MaxBackupSize SelectedMaxBackupSize
        {
            get => App.Settings.SelectedMaxBackupSize;
            set
            {
                App.Settings.SelectedMaxBackupSize = value;
                App.Settings.Save();
                InvokePropertyChanged(nameof(SelectedMaxBackupSize));
            }
        }
        public KeepFileTime SelectedKeepFileTime
        {
            get => App.Settings.SelectedKeepFileTime;
            set
            {
                App.Settings.SelectedKeepFileTime = value;
                App.Settings.Save();
                InvokePropertyChanged(nameof(SelectedKeepFileTime));
            }
        }

        public bool ActivateBackup
        {
            get => App.Settings.BackupActive;
            set
            {
                App.Settings.BackupActive = value;
                App.Settings.Save();
                InvokePropertyChanged();
            }
        }

        /// <summary>
        /// Setting true changes nothing yet. The checkbox shows the stored value again once
        /// EvaluatePassowrdDialogResult raises the notice.
        /// </summary>
        public bool ActivateBackupPassword
        {
            get => App.Settings.ProtectBackupWithPassword;
            set
            {
                if (value)
                {
                    ShowEnterPasswordDialog();
                }
                else
                {
                    App.Settings.ProtectBackupWithPassword = false;
                    App.Settings.Save();
                    InvokePropertyChanged();
                }
            }
        }


        /// <summary>
        /// Saved before the reload so that LoadBackups reads the new folder from the settings.
        /// </summary>
        public string BackupDirectory
        {
            get => App.Settings.BackupDirectory;
            set
            {
                App.Settings.BackupDirectory = value;
                App.Settings.Save();
                _washAndGoBaseViewModel.BackupsAndResultsViewModel.ReloadBackups();
                InvokePropertyChanged(nameof(BackupDirectory));
            }
        }

        public ICommand ChangeBackupDirectoryCommand { get; set; }
        public ICommand OpenBackupDirectoryCommand { get; set; }

        public BackupSettingsViewModel(WashAndGoBaseViewModel washAndGoBaseViewModel)
        {
            _washAndGoBaseViewModel = washAndGoBaseViewModel;

            ChangeBackupDirectoryCommand = new RelayCommand(ChangeBackupDirectory, CanChangeBackupDirectory);
            OpenBackupDirectoryCommand = new RelayCommand(OpenBackupDirectory, CanOpenBackupDirectory);

            App.EventAggregator.Subscribe(this);

            // Init fills the lists first, so the notices from Refresh give the bound controls full
            // lists to match the selections against.
            Init();
            Refresh();
        }

        ~BackupSettingsViewModel()
        {
            App.EventAggregator.Unsubscribe(this);
        }


        private void Init()
        {
            ReportFileTypes = Enum.GetValues(typeof(ReportFileType)).Cast<ReportFileType>().ToList();
            MaxBackupSize = Enum.GetValues(typeof(MaxBackupSize)).Cast<MaxBackupSize>().ToList();
            KeepFileTime = Enum.GetValues(typeof(KeepFileTime)).Cast<KeepFileTime>().ToList();
        }

        private bool CanChangeBackupDirectory(object obj)
        {
            return true;
        }

        /// <summary>
        /// The picker starts in the current folder only if that folder exists. Equals(true) treats
        /// a cancelled or unset result as false. After a cancel the folder stays unchanged, unless
        /// it no longer exists, in which case a "Backups" folder under local app data is set
        /// instead.
        /// </summary>
        private void ChangeBackupDirectory(object obj)
        {
            var openFolderDialog = new OpenFolderDialog();
            if (Directory.Exists(BackupDirectory))
                openFolderDialog.DirectoryPath = BackupDirectory;

            if (openFolderDialog.ShowDialog(null).Equals(true))
                BackupDirectory = openFolderDialog.DirectoryPath;
            else
                if (!Directory.Exists(BackupDirectory))
                    BackupDirectory = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation),"Backups");
        }

        /// <summary>
        /// Shows the password view with a single OK button. EvaluatePassowrdDialogResult is passed
        /// as the callback that receives the result.
        /// </summary>
        private void ShowEnterPasswordDialog()
        {
            _enterBackupPassordDialogViewModel = new EnterBackupPassordDialogViewModel();
            AbMessageBox.ShowInternal(
                new EnterBackupPassordDialogView()
                {
                    DataContext = _enterBackupPassordDialogViewModel
                }, null, MessageBoxButton.OK, null, null, null, null, false, null, EvaluatePassowrdDialogResult, true
            );
        }

        /// <summary>
        /// Any result other than OK leaves protection off, even if it was on before. On OK, the
        /// repeated password entry is what gets encrypted and stored.
        /// </summary>
        private void EvaluatePassowrdDialogResult(MessageBoxResult result)
        {
            App.Settings.ProtectBackupWithPassword = (result == MessageBoxResult.OK);
            if (App.Settings.ProtectBackupWithPassword)
                App.Settings.CryptedBackupPassword = StringEncryptionHelper.EncryptString(_enterBackupPassordDialogViewModel.PasswordRepeated);
            App.Settings.Save();
            InvokePropertyChanged(nameof(ActivateBackupPassword));
        }

        /// <summary>
        /// The open command stays disabled while the folder is missing.
        /// </summary>
        private bool CanOpenBackupDirectory(object obj)
        {
            return Directory.Exists(BackupDirectory);
        }

        private void OpenBackupDirectory(object obj)
        {
            // Starts the folder path itself, which the shell opens as a folder window.
            Process.Start(BackupDirectory);
        }

        /// <summary>
        /// Raises notices for the lists, the selections and the folder so the view reads them all
        /// after construction.
        /// </summary>
        private void Refresh()
        {
            InvokePropertyChanged(nameof(ActivateBackup));
            InvokePropertyChanged(nameof(BackupDirectory));
            InvokePropertyChanged(nameof(ReportFileTypes));
            InvokePropertyChanged(nameof(MaxBackupSize));
            InvokePropertyChanged(nameof(KeepFileTime));
            InvokePropertyChanged(nameof(SelectedReportFileType));
            InvokePropertyChanged(nameof(SelectedMaxBackupSize));
            InvokePropertyChanged(nameof(SelectedKeepFileTime));
        }
    }
}
