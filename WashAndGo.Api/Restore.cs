using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using AbLog.Commons.Interfaces;
using ICSharpCode.SharpZipLib.Zip;
using MessageBoxHelper;
using RegCleaner;

namespace WashAndGo.Api
{
    /// <summary>
    /// Represents a extracting thread (restoration process). Handles the restoration process.
    /// </summary>
    public class Restore : ProgressItemCancelable
    {
        #region public delegates
        /// <summary>
        /// Occurs when an exception of any type was thrown in the UnzipHelper.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The exception.</param>
        public delegate void ExceptionEventHandler(object sender, Exception e);
        #endregion

        #region public events
        /// <summary>
        /// Occurs when a bad password was entered (zip file can not be open).
        /// </summary>
        public event EventHandler BadPassword;

        /// <summary>
        /// A exception occurs.
        /// </summary>
        public event ExceptionEventHandler ExceptionHandler;
        #endregion

        #region public properties
        /// <summary>
        /// Gets or sets the backup archive.
        /// </summary>
        /// <value>The backup file.</value>
        public Uri BackupFile { get; set; }

        /// <summary>
        /// Gets or sets the restoration path.
        /// </summary>
        /// <value>The restoration path.</value>
        public Uri RestorePath { get; set; }

        /// <summary>
        /// Gets or sets the number of files to be restored.
        /// </summary>
        /// <value>The file count.</value>
        public int FileCount { get; set; }

        /// <summary>
        /// Gets or sets the file offset.
        /// </summary>
        /// <value>The file offset.</value>
        public int FileOffset { get; set; }

        /// <summary>
        /// Gets a value indicating whether the registry has been restored.
        /// </summary>
        /// <value><c>true</c> if the registry is done; otherwise, <c>false</c>.</value>
        public bool RegistryDone { get; set; }

        /// <summary>
        /// Gets a value indicating whether a bad password was entered or an exception occurs.
        /// </summary>
        /// <value>
        /// <c>true</c> if it is a bad password or an exception; otherwise, <c>false</c>.
        /// </value>
        public bool IsBadPasswordOrException { get; set; }

        /// <summary>
        /// Gets a list of files that could not be restored.
        /// </summary>
        /// <value>The  list of files that could not be restored.</value>
        public List<string> NotRestoredFiles { get; set; }

        /// <summary>
        /// Gets or sets the password entered by the user for the backup archive.
        /// </summary>
        /// <value>The user defined password.</value>
        public string UserDefinedPassword { get; set; }

        /// <summary>
        /// Gets a value indicating whether the current set is canceled.
        /// </summary>
        /// <value><c>true</c> if cancelled; otherwise, <c>false</c>.</value>
        public bool Cancelled { get { return !running; } set { running = !value; } }
        #endregion

        #region private fields
        /// <summary>
        /// Shared as a ref with UnzipHelper.Restore, so clearing it through Cancel or Cancelled is
        /// how extraction is asked to stop.
        /// </summary>
        private bool running;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Restore"/> class.
        /// </summary>
        /// <param name="backupFile">The backup file.</param>
        /// <param name="log">The log.</param>
        public Restore(Uri backupFile, IAbLog log) : base(log)
        {
            UserDefinedPassword = null;
            IsBadPasswordOrException = false;

            running = true;
            BackupFile = backupFile;
            RegistryDone = false;
        }

        #region public methods

        /// <summary>
        /// Restores the registry changes now.
        /// </summary>
        public void RestoreRegistry()
        {
            // Registry backup lives beside the archive as archive name plus ".wgreg"; for
            // C:\b\x.bk the name is x.bk.wgreg.
            string[] registryFileNameTokens = string.Format("{0}.wgreg", BackupFile.LocalPath).Split('\\');
            string regfileName = registryFileNameTokens[registryFileNameTokens.Length - 1];

            FileInfo backupFile = new FileInfo(BackupFile.LocalPath);

            if (backupFile.DirectoryName != null)
            {
                string regfileStorageLocation = System.IO.Path.Combine(backupFile.DirectoryName, regfileName);
                // Works on a temp copy so the stored backup next to the archive stays untouched
                // while it is applied and then deleted.
                string regfileTempStorageLocation = System.IO.Path.Combine(System.IO.Path.GetTempPath(), regfileName);

                this.CopyRegFileToTempLocation(regfileTempStorageLocation, regfileStorageLocation, regfileName);

                if (File.Exists(regfileTempStorageLocation))
                {
                    this.Log?.Info("Restoring backed-up registry changes from " + regfileTempStorageLocation + " ...");

                    RegScanner.Restore(regfileTempStorageLocation, this.Log);

                    try
                    {
                        File.Delete(regfileTempStorageLocation);
                    }
                    catch
                    {
                        // A single retry after three seconds; a second failure only logs, since
                        // the registry has already been restored.
                        System.Threading.Thread.Sleep(3000);
                        try
                        {
                            File.Delete(regfileTempStorageLocation);
                        }
                        catch (Exception ex)
                        {
                            this.Log?.Warn("Failed to delete temp copy of restored registry backup (already tried twice)", ex);
                        }
                    }
                }
            }
            else
            {
                throw new Exception("File info of 'BackupFile.LocalPath' " + BackupFile.LocalPath + "' is null.");
            }
        }

        /// <summary>
        /// Cancels this restoration set.
        /// </summary>
        public override void Cancel()
        {
            running = false;
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Restores the backup archive.
        /// </summary>
        protected override void Worker()
        {
            IsBadPasswordOrException = false;
            // Starts at 1 of 0 so a progress ratio is defined before the real count is known.
            FileCount = 1;
            FileOffset = 0;

            this.InvokeProgressChangedEvent();

            UnzipHelper helper = new UnzipHelper(
                this.Log,
                BackupFile,
                (string.IsNullOrEmpty(this.UserDefinedPassword) ? Backup.ArchivePassword : this.UserDefinedPassword));

            this.FileCount = helper.GetFilesCount();

            // Create the temporary restore path for the not restored files.
            try
            {
                DirectoryInfo folder = new DirectoryInfo(
                    System.IO.Path.Combine(System.IO.Path.GetTempPath(), "WashAndGo", System.IO.Path.GetFileName(this.BackupFile.LocalPath)));

                folder.Create();
                helper.CanNotRestoreFolder = folder;
            }
            catch (Exception ex)
            {
                // Failure is only logged; CanNotRestoreFolder then stays unset and the later
                // cleanup and message are skipped or fail.
                this.Log.Error("Error while creating folder for not-restored files", ex);
            }

            this.InvokeProgressChangedEvent();

            try
            {
                // if registry is enabled
                if (RestorePath == null)
                {
                    RestoreRegistry();
                }

                RegistryDone = true;

                this.InvokeProgressChangedEvent();

                if (RestorePath == null)
                {
                    helper.Restore(ref this.running, true, OffsetChanged);
                }
                else
                {
                    helper.Restore(RestorePath.LocalPath, ref this.running, true, OffsetChanged);
                }
            }
            catch (ZipException)
            {
                IsBadPasswordOrException = true;

                // A zip error counts as a wrong password only when the user gave one; with the
                // built-in password it is rethrown and the run ends as Error.
                if (this.UserDefinedPassword != null)
                {
                    // it's bad password!
                    this.BadPassword?.Invoke(this, null);
                }
                else
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                IsBadPasswordOrException = true;
                // Other exceptions go to subscribers and are swallowed, so the run still ends as
                // Done and not Error.
                this.ExceptionHandler?.Invoke(this, ex);
            }

            this.InvokeProgressChangedEvent();

            this.NotRestoredFiles = helper.NotRestoredFiles;
            // The temp folder for unrestored files is removed when nothing failed, so it remains
            // only for the user to inspect.
            if ((helper.NotRestoredFiles.Count == 0) && (helper.CanNotRestoreFolder != null))
            {
                helper.CanNotRestoreFolder.Delete(true);
            }

            // The dialog appears only on the built-in-password path and points the user at the
            // folder holding the unrestored files.
            if ((NotRestoredFiles.Count > 0) && (this.UserDefinedPassword == null))
            {
                MessageBoxHelper.MessageBoxServiceHelper.Instance?.Show(
                    "WashAndGo.Dialog.GeneralError.Title", 
                    "WashAndGo.Dialog.CouldNotRestoreAll.DescTemplate", 
                    null, 
                    System.Windows.MessageBoxButton.OK, 
                    MessageBoxFlag.Error, 
                    null, 
                    null, 
                    helper.CanNotRestoreFolder.FullName);
            }
        }

        /// <summary>
        /// Prefers a copy of the registry file beside the archive and falls back to extracting it
        /// from the archive into the temp folder.
        /// </summary>
        private void CopyRegFileToTempLocation(string regfileTempStorageLocation, string regfileStorageLocation, string regfileName) 
        { 
            try
            {
                // A stale temp copy is removed first so File.Copy, which does not overwrite, can
                // succeed; if it cannot be removed the restore stops.
                if (File.Exists(regfileTempStorageLocation))
                {
                    File.Delete(regfileTempStorageLocation);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Cannot restore registry: File '" + regfileTempStorageLocation + "' already exists and cannot be deleted.", ex);
            }

            if (File.Exists(regfileStorageLocation))
            {
                try
                {
                    File.Copy(regfileStorageLocation, regfileTempStorageLocation);
                }
                catch
                {
                }
            }

            if (!File.Exists(regfileTempStorageLocation))
            {
                UnzipHelper regfileExtractor = new UnzipHelper(
                    this.Log,
                    BackupFile,
                    (string.IsNullOrEmpty(this.UserDefinedPassword) ? Backup.ArchivePassword : this.UserDefinedPassword));

                regfileExtractor.RestoreFile(regfileName, System.IO.Path.GetTempPath());
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Called when an extraction of a file is done.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="offset">The file offset.</param>
        private void OffsetChanged(object sender, int offset)
        {
            // Called by UnzipHelper after each extracted file; FileOffset against FileCount gives
            // progress, e.g. 30 of 120 is 25%.
            this.FileOffset = offset;
            this.InvokeProgressChangedEvent();
        }
        #endregion
    }
}
