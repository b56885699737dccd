/*
 * Backs a message-box dialog that picks a new backup folder and can move existing backups into it.
 * The folder starts as the one in the saved settings. Browsing replaces it, and if browsing is
 * cancelled while the folder doesn't exist, it falls back to a Backups folder under the app's
 * local data path. On confirm, the old backups are moved first and then the new path is saved.
 * Both buttons end by raising ButtonClicked with OK or Cancel.
 */
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using AbLog.Commons.Interfaces;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using WashAndGo.View.Controls;

namespace WashAndGo.ViewModel.ViewModels
{

    public class ChangeBackupDirectoryViewModel : BaseViewModel, IAbMessageBoxResultCommand
    {
        private readonly IAbLog _log;

        private string _backupPath;

        public event ButtonClicked ButtonClicked;


        /// <summary>
        /// Defaults to true, so old backups are moved unless the user unticks the option.
        /// </summary>
        public bool MoveOldBackups { get; set; } = true;

        public string BackupDirectory
        {
            get => _backupPath;
            set => SetProperty(ref _backupPath, value);
        }

        public ICommand BrowseForTargetFolderCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand StartRelocatingCommand { get; }



        public ChangeBackupDirectoryViewModel(IAbLog log)
        {
            _log = log;

            BrowseForTargetFolderCommand = new RelayCommand(o => BrowseForTargetFolder());
            CancelCommand = new RelayCommand(o => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Cancel)));
            StartRelocatingCommand = new RelayCommand(o => StartRelocating());

            // The picker is prefilled with the current setting, and App.Settings is not changed
            // until StartRelocating runs.
            BackupDirectory = App.Settings.BackupDirectory;
        }

        private void BrowseForTargetFolder()
        {
            var folderDialog = new OpenFolderDialog();

            if (Directory.Exists(BackupDirectory))
                folderDialog.DirectoryPath = BackupDirectory;

            var result = folderDialog.ShowDialog();

            if (result.Equals(true))
            {
                BackupDirectory = folderDialog.DirectoryPath;
            }
            else
            {
                // A cancelled dialog keeps a valid chosen folder. It only replaces one that
                // doesn't exist on disk, so the field doesn't keep pointing at a missing folder.
                if (!Directory.Exists(BackupDirectory))
                    BackupDirectory = System.IO.Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(AbDefault.AbstractApplication.AppInformation), "Backups");
            }
        }

        private void StartRelocating()
        {
            // A saved folder that no longer exists has no backups to move.
            if (MoveOldBackups && Directory.Exists(App.Settings.BackupDirectory))
                MoveDirectory(App.Settings.BackupDirectory, BackupDirectory);

            // This has to come after the move, because the move reads its source from
            // App.Settings.BackupDirectory, and overwriting the setting first would make the new
            // folder the source.
            App.Settings.BackupDirectory = BackupDirectory;
            App.Settings.Save();

            ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.OK));
        }

        /// <summary>
        /// Moves files one by one and recurses into subfolders, then deletes each emptied source
        /// folder. For example, old\x and old\S\y become new\x and new\S\y, after which S and then
        /// old are removed. A file that fails to move is logged and left in place, so its folder is
        /// not empty and the later Delete throws, which is logged too.
        /// </summary>
        private void MoveDirectory(string sourceDirName, string destDirName)
        {
            // Get information about the source directory.
            var dir = new DirectoryInfo(sourceDirName);

            // Get the subdirectories for the specified directory.
            var startDirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
                Directory.CreateDirectory(destDirName);

            // Get the files in the directory and move them to the new location.
            foreach (var file in dir.GetFiles())
            {
                var temppath = System.IO.Path.Combine(destDirName, file.Name);

                try
                {
                    file.MoveTo(temppath);
                }
                catch (Exception e)
                {
                    _log?.Error(e);
                }
            }

            foreach (var subdir in startDirs)
            {
                // Build the target path of the subdirectory.
                var temppath = System.IO.Path.Combine(destDirName, subdir.Name);

                // Move the subdirectories.
                MoveDirectory(subdir.FullName, temppath);
            }

            var remainsDirs = dir.GetDirectories();

            // Delete without arguments is not recursive, so it only works if the earlier moves
            // left the folder empty.
            if(dir.GetDirectories().Length == 0 && remainsDirs.Length == 0)
            {
                try
                {
                    dir.Delete();
                }
                catch (Exception e)
                {
                    _log?.Error(e);
                }
            }
            
        }
    }
}
