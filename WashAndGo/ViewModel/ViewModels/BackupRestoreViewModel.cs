/*
 * Restores a cleaning backup described by a CleanProtocol, either to its original location or into
 * a chosen folder, and tracks the progress. StartRestore gets a Restore object from the protocol,
 * copies the password and target into it, subscribes the handlers and starts it. The Restore
 * object then raises its started, progress, finished, bad-password and failure events, and the
 * handlers apply their property changes and message boxes through the application dispatcher. The
 * _restoreModel field is the shared state: the cancel command and every handler read it, so it
 * always means the latest started restore. The dialog is closed through ButtonClicked, with Cancel
 * from the cancel command or OK after a restore that finishes without cancellation.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Commons.Interfaces;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using MessageBoxHelper;
using WashAndGo.Api;
using WashAndGo.View.Controls;

namespace WashAndGo.ViewModel.ViewModels
{
    public class BackupRestoreViewModel : BaseViewModel, IAbMessageBoxResultCommand
    {
        /// <summary>
        /// May be null; every use goes through ?., so logging is optional.
        /// </summary>
        private readonly IAbLog _log;

        #region Fields

        private string _password = string.Empty;
        private string _targetFolder;
        private bool _restoreToOriginalLocation;
        private bool _isRestoreInProgress;
        private double _progress;
        private bool _isRegistryDone;
        private bool _errorOccurred;
        /// <summary>
        /// Null until the first StartRestore, so CancelRestoreCommand does nothing before a restore
        /// has been started.
        /// </summary>
        private Restore _restoreModel;

        #endregion

        #region Properties

        public CleanProtocol Protocol { get; }

        /// <summary>
        /// StartRestore makes the same check on the protocol, so Password is passed on only when
        /// this is true.
        /// </summary>
        public bool IsPasswordProtected => Protocol?.HasUserDefinedPassword ?? false;

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public string TargetFolder
        {
            get => _targetFolder;
            set => SetProperty(ref _targetFolder, value);
        }

        public bool RestoreToOriginalLocation
        {
            get => _restoreToOriginalLocation;
            set => SetProperty(ref _restoreToOriginalLocation, value);
        }

        public bool IsRestoreInProgress
        {
            get => _isRestoreInProgress;
            set => SetProperty(ref _isRestoreInProgress, value);
        }

        public double Progress
        {
            get => _progress;
            private set => SetProperty(ref _progress, value);
        }

        public bool IsRegistryDone
        {
            get => _isRegistryDone;
            private set
            {
                // SetProperty reports true only on a real change, so ProgressDetails, which is
                // computed from this flag, is announced only when the flag flips.
                if (SetProperty(ref _isRegistryDone, value))
                {
                    InvokePropertyChanged(nameof(ProgressDetails));
                }
            }
        }

        /// <summary>
        /// Shows the registry text while the registry phase runs and switches to the files text
        /// once IsRegistryDone becomes true.
        /// </summary>
        public string ProgressDetails =>
            IsRegistryDone
                ? AbstractApplication.Language.GetTranslation("WashAndGo.Restore.Progress.Files")
                : AbstractApplication.Language.GetTranslation("WashAndGo.Restore.Progress.Registry");

        /// <summary>
        /// The error handlers set this only around the error message box and clear it right after
        /// it.
        /// </summary>
        public bool ErrorOccured
        {
            get => _errorOccurred;
            set => SetProperty(ref _errorOccurred, value);
        }

        #endregion

        #region Commands

        public ICommand BrowseForTargetFolderCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand StartRestoreCommand { get; }
        public ICommand CancelRestoreCommand { get; }

        #endregion

        #region Events

        /// <summary>
        /// Raised with Cancel by CancelCommand and with OK after a restore that completes without
        /// cancellation.
        /// </summary>
        public event ButtonClicked ButtonClicked;

        #endregion

        #region Ctor

        public BackupRestoreViewModel(CleanProtocol protocol, IAbLog log)
        {
            _log = log;
            Protocol = protocol;

            BrowseForTargetFolderCommand = new RelayCommand(BrowseForTargetFolder);
            CancelCommand = new RelayCommand(o => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Cancel)));
            StartRestoreCommand = new RelayCommand(o => StartRestore());
            CancelRestoreCommand = new RelayCommand(o => _restoreModel?.Cancel());

            // The default target is a desktop folder named after the backup time, down to the
            // ten-millionth of a second, with underscores instead of colons because Windows does
            // not allow colons in folder names. A null Protocol throws here.
            TargetFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), $"WashAndGo_{Protocol.Time:yyyy-MM-dd_HH_mm_ss.fffffff}");
        }

        #endregion

        #region Private methods

        private void StartRestore()
        {
            // A new Restore object is made for each start; the handlers read the field and not the
            // sender, so they always act on this latest object.
            _restoreModel = Protocol.Restore();
            // Null tells the restore that no user password applies.
            _restoreModel.UserDefinedPassword = Protocol.HasUserDefinedPassword ? Password : null;
            // A null RestorePath means the original location; otherwise TargetFolder has to be an
            // absolute path, because new Uri rejects relative strings.
            _restoreModel.RestorePath = RestoreToOriginalLocation ? null : new Uri(TargetFolder);
            _restoreModel.Started += OnStarted;
            _restoreModel.Finished += OnFinished;
            // Failed carries no exception, so it reuses HandleException with null, which logs and
            // shows the general error message.
            _restoreModel.Failed += (sender, e) => HandleException(sender, null);
            _restoreModel.ProgressChanged += OnStatusChanged;
            _restoreModel.BadPassword += OnBadPassword;
            _restoreModel.ExceptionHandler += HandleException;

            _log?.Info("Starting RESTORE.");
            _log?.Info("Target: " + (_restoreModel.RestorePath?.AbsolutePath ?? "[Original Location]"));

            // Clears any previous progress before Start, so the bar begins at zero and the label
            // shows the registry phase.
            ResetProgress();
            _restoreModel.Start();
        }

        private void ResetProgress()
        {
            Progress = 0;
            IsRegistryDone = false;
        }

        private void OnStarted(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the change synchronously on the UI thread, whatever thread
            // raised the event.
            Application.Current.Dispatcher.Invoke(() => IsRestoreInProgress = true);
        }

        private void OnFinished(object sender, EventArgs e)
        {
            // When IsBadPasswordOrException is true, only a warning is logged here; ending the
            // progress state is left to the bad-password and exception handlers.
            if (!_restoreModel.IsBadPasswordOrException)
            {
                _log?.Info("Restore finished.");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsRestoreInProgress = false;
                    ResetProgress();
                    // A cancelled restore shows its message but does not raise ButtonClicked, so
                    // the dialog stays open.
                    if (_restoreModel.Cancelled)
                    {
                        _log?.Warn("Restore was cancelled by the user.");
                        MessageBoxServiceHelper.Instance?.Show("WashAndGo.Restore.Title", "WashAndGo.Restore.Result.Cancelled", null, MessageBoxButton.OK, MessageBoxFlag.Error);
                    }
                    else
                    {
                        _log?.Info("Restore completed successfully.");
                        // OK is raised before the success message, so the dialog's owner can close
                        // it first.
                        ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.OK));
                        MessageBoxServiceHelper.Instance?.Show("WashAndGo.Restore.Title", "WashAndGo.Restore.Result.Done", null, MessageBoxButton.OK, MessageBoxFlag.Ok);
                    }
                });
            }
            else
            {
                _log?.Warn("Restore ended due to an exception or bad password.");
            }
        }

        private void OnStatusChanged(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Progress is a fraction from 0 to 1, for example 25 of 200 files gives 0.125. The
                // division is in floating point, so a FileCount of 0 gives NaN or infinity instead
                // of throwing.
                Progress = (double)_restoreModel.FileOffset / _restoreModel.FileCount;
                IsRegistryDone = _restoreModel.RegistryDone;
            });
        }

        private void OnBadPassword(object sender, EventArgs e)
        {
            _log?.Warn("Password for restore was incorrect!");
            Application.Current.Dispatcher.Invoke(() =>
            {
                // ErrorOccured is true only around the Show call. Clearing IsRestoreInProgress
                // afterwards makes the form usable again for another try.
                ErrorOccured = true;
                MessageBoxServiceHelper.Instance?.Show("WashAndGo.Dialog.GeneralError.Title", "WashAndGo.Restore.Result.BadPassword", null, MessageBoxButton.OK, MessageBoxFlag.Error);
                ErrorOccured = false;
                IsRestoreInProgress = false;
            });
        }

        private void HandleException(object sender, Exception ex)
        {
            _log?.Error("An exception occurred during restore.", ex);
            Application.Current.Dispatcher.Invoke(() =>
            {
                ErrorOccured = true;
                MessageBoxServiceHelper.Instance?.Show("WashAndGo.Dialog.GeneralError.Title", "WashAndGo.Restore.Result.Error", null, MessageBoxButton.OK, MessageBoxFlag.Error);
                ErrorOccured = false;
                IsRestoreInProgress = false;
            });
        }

        private void BrowseForTargetFolder(object obj)
        {
            var browseFolder = new OpenFolderDialog();
            // Preselects the nearest existing folder on the way up from TargetFolder, so the
            // dialog opens near the intended target even when that folder does not exist yet.
            if (PathComponentExists(TargetFolder, out var existingPath))
            {
                browseFolder.DirectoryPath = existingPath;
            }

            // Equals(true) treats both false and a null result as no selection, which leaves
            // TargetFolder unchanged.
            if (browseFolder.ShowDialog(null).Equals(true))
            {
                TargetFolder = browseFolder.DirectoryPath;
            }
        }

        /// <summary>
        /// Walks up the path until a folder exists. For D:\Out\A\B, where only D:\Out exists, it
        /// tries B, then A, then returns true with existingPath D:\Out. It returns false when the
        /// walk reaches a null or blank parent, for example past a missing drive root or for a null
        /// path.
        /// </summary>
        private static bool PathComponentExists(string path, out string existingPath)
        {
            existingPath = path;
            var exists = true;
            if (!Directory.Exists(path))
            {
                path = Path.GetDirectoryName(path);
                exists = !string.IsNullOrWhiteSpace(path) && PathComponentExists(path, out existingPath);
            }

            return exists;
        }

        #endregion
    }
}
