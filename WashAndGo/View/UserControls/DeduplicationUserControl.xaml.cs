/*
 * Lists and manages backups within a duplicate-search view. The constructor writes the three media
 * flags into static fields of DeduplicatorViewModel and only then loads the XAML. It picks the
 * title from the documents flag. Each Loaded event reloads the view model's backup list. Commands
 * delete or restore a single CleanProtocol. Two buttons bulk-delete files in
 * App.Settings.BackupFolder, either every file or only *.bk files, and then reload the list.
 */
namespace WashAndGo.View.UserControls
{
    using AbCommons.Commands;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using WashAndGo.ViewModel.ViewModels;
    using WashAndGo.Api;

    public partial class DeduplicationUserControl : UserControl
    {
        /// <summary>
        /// Der Konstruktor über den das Fenster instanziiert wird.
        /// </summary>
        public DeduplicationUserControl(bool withImages, bool withDocuments, bool withAudioVideo)
        {
            // These fields are static, so they hold for every DeduplicatorViewModel, and the most
            // recently constructed control wins; they are set before InitializeComponent so
            // anything created while the XAML loads already sees them.
            WashFusion.ViewModel.ViewModels.DeduplicatorViewModel.withImages = withImages;
            WashFusion.ViewModel.ViewModels.DeduplicatorViewModel.withDocuments = withDocuments;
            WashFusion.ViewModel.ViewModels.DeduplicatorViewModel.withAudioVideo = withAudioVideo;
            this.InitializeComponent();
            // The documents flag decides alone, so (true, true, true) still gets the
            // document-duplicates title.
            if (withDocuments)
            {
                txtTitle.Text = Application.Current.FindResource("menu.findDocumentduplicates") as string;
            }
            else
            {
                txtTitle.Text = Application.Current.FindResource("menu.findMediaduplicates") as string;
            }
        }

        /// <summary>
        /// Loaded can fire again when the control is re-added to the visual tree, and the backup
        /// list is reloaded each time.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as WAndGoVM).LoadBackUps();
        }

        /// <summary>
        /// Gets the back up delete command.
        /// </summary>
        /// <value>
        /// The back up delete command.
        /// </value>
        public ICommand BackUpDeleteCommand
        {
            get
            {
                // A new RelayCommand is built on every get; the command parameter must be a
                // CleanProtocol, or the cast throws InvalidCastException.
                return new RelayCommand((p) => this.DeleteBackup((CleanProtocol)p));
            }
        }

        /// <summary>
        /// Deletes the backup.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        private void DeleteBackup(WashAndGo.Api.CleanProtocol protocol)
        {
            // The backup is deleted only when the user answers Yes.
            if (MessageBox.Show(App.Settings.GetTranslatedString("msg.delete.backup"), App.Settings.GetTranslatedString("msgtitle.delete.backup"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                protocol.DeleteBackup();
            }
        }

        /// <summary>
        /// Gets the back up restore command.
        /// </summary>
        /// <value>
        /// The back up restore command.
        /// </value>
        public ICommand BackUpRestoreCommand
        {
            get
            {
                return new RelayCommand((p) => this.RestoreBackupDialog((CleanProtocol)p));
            }
        }

        /// <summary>
        /// ShowDialog is modal, so this blocks until the restore dialog closes.
        /// </summary>
        private void RestoreBackupDialog(WashAndGo.Api.CleanProtocol protocol)
        {
            var dialog = new WashAndGo.Dialog.BackupRestore(protocol);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Gets the delete backup command.
        /// </summary>
        /// <value>
        /// The delete backup command.
        /// </value>
        public ICommand DeleteBackupCommand
        {
            get
            {
                // Does the same as BackUpDeleteCommand: it asks for confirmation and then deletes
                // the protocol's backup.
                return new RelayCommand((p) => this.DeleteBackup((CleanProtocol)p));
            }
        }


        private void m_deleteAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(App.Settings.GetTranslatedString("msg.delete.backups.protocols"), App.Settings.GetTranslatedString("msgtitle.delete.backups"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // A missing folder ends the action quietly, after the user has already confirmed.
                if (Directory.Exists(App.Settings.BackupFolder) == false)
                {
                    return;
                }
                Cursor = Cursors.Wait;
                #region Delete backup files
                // GetFiles lists only the top level, so subfolders and their files are left in
                // place.
                string[] files = Directory.GetFiles(App.Settings.BackupFolder);
                foreach (var file in files)
                {
                    // Each delete has its own try, so a file that cannot be removed is skipped and
                    // the loop continues with the rest.
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
                #endregion
                (DataContext as WashAndGo.ViewModel.ViewModels.WAndGoVM).LoadBackUps();
                Cursor = Cursors.Arrow;
            }
        }

        private void m_deleteBackups_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(App.Settings.GetTranslatedString("msg.delete.backups"), App.Settings.GetTranslatedString("msgtitle.delete.backups"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                if (Directory.Exists(App.Settings.BackupFolder) == false)
                {
                    return;
                }
                Cursor = Cursors.Wait;
                #region Only Delete backup files
                // Only *.bk files are matched, so protocol files in the same folder are kept.
                string[] files = Directory.GetFiles(App.Settings.BackupFolder, "*.bk");
                foreach (var file in files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
                #endregion
                (DataContext as WashAndGo.ViewModel.ViewModels.WAndGoVM).LoadBackUps();
                Cursor = Cursors.Arrow;
            }
        }
    }
}
