/*
 * Backs the backups and reports screen. One ObservableCollection of BackupViewModel feeds two
 * filtered views: one shows entries with a backup, the other entries with a report, so an entry
 * with both appears in both. LoadBackups makes sure the backup folder exists, falling back to a
 * default folder that it stores in the settings, and then rebuilds the collection from the
 * protocols found there. Reloads run on the UI dispatcher, and each CleanProtocolSaved event
 * triggers one. The delete commands act on the entry passed as their parameter and remove it once
 * it has neither a backup nor a report.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Commons.Interfaces;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using WashAndGo.Api;
using WashAndGo.Properties;


namespace WashAndGo.ViewModel.ViewModels
{
    public class BackupsAndResultsViewModel : BaseViewModel
    {
        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
        private readonly IAbLog _log;

        /// <summary>
        /// Name of the view shown first.
        /// </summary>
        private const string BackupView = "Backup";

        public string DefaultMainView { get; } = BackupView;

        private string _selectedView;
        public string SelectedView
        {
            get => _selectedView;
            set => SetProperty(ref _selectedView, value);
        }

        /// <summary>
        /// Recomputed on every read. Collection changes raise no notice for it, so LoadBackups and
        /// DeleteBackup raise it themselves.
        /// </summary>
        public bool AnyPasswordProtectedBackupExisting => BackupViewModels.Any(x => x.IsPasswordProtected && x.HasBackup);

        /// <summary>
        /// Cleared and refilled rather than replaced, so both view sources keep pointing at the
        /// same collection.
        /// </summary>
        public ObservableCollection<BackupViewModel> BackupViewModels { get; set; } = new ObservableCollection<BackupViewModel>();

        public CollectionViewSource BackupCollectionViewSource { get; set; }
        public CollectionViewSource ProtocolCollectionViewSource { get; set; }

        public ICommand ShowViewCommand { get; set; }
        public ICommand DeleteBackupCommand { get; set; }
        public ICommand DeleteReportCommand { get; set; }

        public BackupsAndResultsViewModel(WashAndGoBaseViewModel washAndGoBaseViewModel, IAbLog log)
        {
            if (DebugHelper.IsDesignTime()) return;

            _washAndGoBaseViewModel = washAndGoBaseViewModel;
            _log = log;

            _selectedView = DefaultMainView;
            InitCommands();
            InitCollectionViewSources();
            LoadBackups();
            // The event is static, so the handler keeps this instance reachable for as long as the
            // subscription lasts.
            CleanProtocol.CleanProtocolSaved += (sender, args) => ReloadBackups();
        }

        private void InitCollectionViewSources()
        {
            BackupCollectionViewSource = new CollectionViewSource{ Source = BackupViewModels };
            BackupCollectionViewSource.Filter += BackupCollectionViewSource_Filter;

            ProtocolCollectionViewSource = new CollectionViewSource { Source = BackupViewModels};
            ProtocolCollectionViewSource.Filter += ProtocolCollectionViewSource_Filter;
        }

        /// <summary>
        /// The filter accepts by default; it only rejects entries that are not BackupViewModel or
        /// that have no backup.
        /// </summary>
        private void BackupCollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            if (!(e.Item is BackupViewModel backupViewModel) || !backupViewModel.HasBackup)
                e.Accepted = false;
        }

        private void ProtocolCollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            if (!(e.Item is BackupViewModel backupViewModel) || !backupViewModel.HasReport)
                e.Accepted = false;
        }

        /// <summary>
        /// Works out which folder to read: the stored folder, created if missing, or the default
        /// folder when the stored one is empty or cannot be created.
        /// </summary>
        private void LoadBackups()
        {
            var backupPath = App.Settings.BackupDirectory;

            if (!string.IsNullOrEmpty(backupPath))
            {
                if (!Directory.Exists(backupPath))
                    try
                    {
                        Directory.CreateDirectory(backupPath);
                    }
                    catch (Exception ex)
                    {
                        _log?.Error($"Error while creating backup directory ({backupPath}), using default path", ex);
                        backupPath = SetAndCreateDefaultBackupDirectory();
                    }
            }
            else
            {
                _log?.Error("Backup directory is null or empty. Using default path");
                backupPath = SetAndCreateDefaultBackupDirectory();
            }

            // The old entries are removed before reading, so entries that are no longer on disk
            // disappear.
            BackupViewModels.Clear();

            var cleanProtocolCollection = CleanProtocol.FromPath(new Uri(backupPath));
            if (cleanProtocolCollection.Count > 0)
                foreach (var cleanProtocol in cleanProtocolCollection)
                {
                    var backupViewModel = new BackupViewModel(_log, cleanProtocol);
                    // Inserting at the front reverses the order returned: protocols A, B, C are
                    // listed as C, B, A.
                    BackupViewModels.Insert(0, backupViewModel);
                }

            InvokePropertyChanged(nameof(AnyPasswordProtectedBackupExisting));
        }

        /// <summary>
        /// Stores the default folder in App.Settings and returns it even if creating it failed;
        /// that failure is only logged.
        /// </summary>
        private string SetAndCreateDefaultBackupDirectory()
        {
            var backupPath = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation), "backups");
            App.Settings.BackupDirectory = backupPath;
            if (!Directory.Exists(backupPath))
                try
                {
                    Directory.CreateDirectory(backupPath);
                }
                catch (Exception ex)
                {
                    _log?.Error($"Error while creating default backup directory ({backupPath})", ex);
                }

            return backupPath;
        }

        /// <summary>
        /// Invoke blocks until the reload is done. CleanProtocolSaved and the settings screen can
        /// call this method, and the bound collection must change on the UI thread.
        /// </summary>
        internal void ReloadBackups()
        {
            Application.Current.Dispatcher.Invoke(LoadBackups);
        }

        private void InitCommands()
        {
            ShowViewCommand = new RelayCommand(ShowView, CanShowView);
            DeleteBackupCommand = new RelayCommand(DeleteBackup, CanDeleteBackup);
            DeleteReportCommand = new RelayCommand(DeleteReport, CanDeleteReport);
        }

        private bool CanShowView(object obj)
        {
            return true;
        }

        /// <summary>
        /// The parameter is the view name; anything that is not a string sets null.
        /// </summary>
        private void ShowView(object obj)
        {
            SelectedView = obj as string;
        }

        /// <summary>
        /// Enabled only for a BackupViewModel that still has a backup.
        /// </summary>
        private bool CanDeleteBackup(object obj)
        {
            return (obj as BackupViewModel)?.HasBackup ?? false;
        }

        private void DeleteBackup(object obj)
        {
            if (!(obj is BackupViewModel backupViewModel)) return;

            backupViewModel.DeleteBackup();

            if (!backupViewModel.HasBackup && !backupViewModel.HasReport)
                BackupViewModels.Remove(backupViewModel);

            // The views do not rerun their filters when HasBackup changes, so the backup view is
            // refreshed by hand.
            BackupCollectionViewSource.View.Refresh();

            InvokePropertyChanged(nameof(AnyPasswordProtectedBackupExisting));
        }

        private bool CanDeleteReport(object obj)
        {
            return (obj as BackupViewModel)?.HasReport ?? false;
        }

        private void DeleteReport(object obj)
        {
            if (!(obj is BackupViewModel backupViewModel)) return;

            backupViewModel.DeleteReport();

            if (!backupViewModel.HasBackup && !backupViewModel.HasReport)
                BackupViewModels.Remove(backupViewModel);

            // Refreshes the report view for the same reason and tells the dashboard to refresh its
            // report link.
            ProtocolCollectionViewSource.View.Refresh();
            _washAndGoBaseViewModel.DashboardViewModel.RefreshReportLink();
        }
    }
}
