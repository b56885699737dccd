using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using WashAndGo.Api;
using WashAndGo.Dialog;
using WashAndGo.Gui;
using WashAndGo.Properties;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo.View.UserControls {
    /// <summary>
    /// Represents the backup center contained in the settings. Shows existing backups of cleaning protocols in a list and 
    /// allows opening a detail view which supports actions on each individual backup.
    /// </summary>
    public partial class BackupCenter {
        /// <summary>
        /// an instance of the BackupCenter which can be referenced from other classes
        /// </summary>
        private static BackupCenter _instance;
        /// <summary>
        /// Stores this instance in a static field, so the static refreshList always works on the
        /// most recently constructed BackupCenter; creating a second one redirects it.
        /// </summary>
        public BackupCenter() {
            InitializeComponent();
            BackupCenter._instance = this;
        }

        /// <summary>
        /// Should be called to update the view. Reloads the available backups in the list
        /// </summary>
        public static void refreshList() {
            // Throws if no BackupCenter has been constructed yet. Refresh re-reads the existing
            // items and does not reload backups from disk.
            BackupCenter._instance.listbox.Items.Refresh();
        }

        /// <summary>
        /// Backups are loaded on each Loaded event, which WPF can raise more than once, for example
        /// when the control is re-added to the tree.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            ((WAndGoVM) this.DataContext).LoadBackUps();
        }

        /// <summary>
        /// Gets the command to delete the current backup
        /// </summary>
        public ICommand BackUpDeleteCommand {
            // A new RelayCommand is created on every get. The parameter must be a CleanProtocol,
            // or the cast throws when the command runs.
            get { return new RelayCommand(p => { this.DeleteBackup((CleanProtocol) p); }); }
        }

        /// <summary>
        /// deletes the CleaningResult of a backup
        /// </summary>
        /// <param name="protocol">the protocol of which the backup will be deleted</param>
        private void DeleteBackup(CleanProtocol protocol) {
            // Nothing is deleted unless the user answers Yes.
            if(MessageBox.Show(WashAndGo.App.Settings.GetTranslatedString("msg.delete.backup"),
                   WashAndGo.App.Settings.GetTranslatedString("msgtitle.delete.backup"),
                   MessageBoxButton.YesNo,
                   MessageBoxImage.Question) == MessageBoxResult.Yes) {
                protocol.DeleteBackup();
                // Only the list is redrawn here; the view model's backup collection is not
                // reloaded, unlike the bulk delete handlers.
                refreshList();
            }
        }

        /// <summary>
        /// Gets the command to activate the restore of a protocol
        /// </summary>
        public ICommand BackUpRestoreCommand {
            get { return new RelayCommand(p => { this.RestoreBackupDialog((CleanProtocol) p); }); }
        }
        /// <summary>
        /// opens the dialog to restore a protocol
        /// </summary>
        /// <param name="protocol"></param>
        private void RestoreBackupDialog(CleanProtocol protocol) {
            BackupRestore dlg = new BackupRestore(protocol);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Gets the command to activate the deletion of a protocol
        /// </summary>
        public ICommand DeleteBackupCommand {
            // Runs the same confirmation and delete path as BackUpDeleteCommand.
            get { return new RelayCommand(p => { this.DeleteBackup((CleanProtocol) p); }); }
        }

        /// <summary>
        /// Deletes all files in the backup folder
        /// </summary>
        private void m_deleteAll_Click(object sender, RoutedEventArgs e) {
            if(MessageBox.Show(WashAndGo.App.Settings.GetTranslatedString("msg.delete.backups.protocols"),WashAndGo.App.Settings.GetTranslatedString("msgtitle.delete.backups"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                // A missing folder ends the handler before the wait cursor is set, so the cursor
                // needs no restoring.
                if(!Directory.Exists(WashAndGo.App.Settings.BackupFolder)) return;

                this.Cursor=Cursors.Wait;
                // Takes every file in the backup folder, not only *.bk backups, so the protocols
                // stored there go too.
                foreach(String file in Directory.GetFiles(WashAndGo.App.Settings.BackupFolder)) {
                    try {
                        // Each file is wrapped on its own so one locked or undeletable file is
                        // skipped and the rest are still tried; failures are silent.
                        File.Delete(file);
                    } catch {}
                }
                ((WAndGoVM) DataContext).LoadBackUps();
                listbox.Items.Refresh();
                // This is reached only if no exception escapes above; one from LoadBackUps would
                // leave the wait cursor showing.
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Deletes all backup files
        /// </summary>
        private void m_deleteBackups_Click(object sender, RoutedEventArgs e) {
            if(MessageBox.Show(WashAndGo.App.Settings.GetTranslatedString("msg.delete.backups"), WashAndGo.App.Settings.GetTranslatedString("msgtitle.delete.backups"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                if(!Directory.Exists(WashAndGo.App.Settings.BackupFolder)) return;

                this.Cursor=Cursors.Wait;
                // Deletes only files with the .bk extension; everything else in the folder is
                // kept.
                foreach(String file in Directory.GetFiles(WashAndGo.App.Settings.BackupFolder,"*.bk")) {
                    try {
                        File.Delete(file);
                    } catch {}
                }
                ((WAndGoVM) DataContext).LoadBackUps();
                listbox.Items.Refresh();
                this.Cursor=Cursors.Arrow;
            }
        }

        /// <summary>
        /// Opens the settings panel with focused view on the backup related settings.
        /// </summary>
        private void m_configureBackUps_Click(object sender, RoutedEventArgs e) {
            // Settings must be shown first so the settings control is present before scrolling to
            // the backup section.
            MainWindow.SwitchToSettings();
            (((MainWindow) Application.Current.MainWindow).getSettingsControl()).ScrollToBackupBehaviour();
        }
    }
}
