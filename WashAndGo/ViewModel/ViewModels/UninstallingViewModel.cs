/*
 * Drives the unused-apps screen. It starts, refreshes and cancels a scan run by UnusedAppService,
 * follows the service's progress, completion, cancellation and uninstall events, and exposes the
 * apps found as UnusedAppViewModel items through a sortable collection view. The handlers route
 * collection changes through the dispatcher passed in. Step moves from Scanning through the steps
 * the service reports to DetectingFinished, or back to Introducing on cancel. A refresh reuses the
 * token of the last StartScan and ignores progress updates.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Commons.Interfaces;
using AbLanguage.Interface;
using MessageBoxHelper;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using WashAndGo.Model.Enums;
using WashAndGo.Services;

namespace WashAndGo.ViewModel.ViewModels
{
    public class UninstallingViewModel : BaseViewModel
    {
        #region fields and properties

        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
        private readonly IAbLog _log;
        private readonly ILanguage _language;

        private readonly Dispatcher _dispatcher;
        private readonly UnusedAppService _unusedAppService;

        /// <summary>
        /// Set by CancelScan and cleared only by StartScan; CanCancel reads it, so cancel stays
        /// disabled after one request until a new scan starts.
        /// </summary>
        private bool _isCancelled;
        private UninstallingProgressStep _step;
        private int _progress;
        private bool _isRefreshing;

        private UnusedAppSortByViewModel _selectedSortByItem;
        /// <summary>
        /// Created anew by each StartScan; RefreshScan reuses it, so it must exist before a
        /// refresh.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public UninstallingProgressStep Step
        {
            get => _step; set => SetProperty(ref _step, value);
        }

        public int Progress
        {
            get => _progress; set => SetProperty(ref _progress, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing; set => SetProperty(ref _isRefreshing, value);
        }

        public UnusedAppSortByViewModel SelectedSortByItem
        {
            get => _selectedSortByItem; set
            {
                // SortCollection runs only when SetProperty reports that the selection actually
                // changed.
                if (SetProperty(ref _selectedSortByItem, value))
                {
                    SortCollection();
                }
            }
        }

        public ObservableCollection<UnusedAppViewModel> UnusedAppViewModels { get; set; } = new ObservableCollection<UnusedAppViewModel>();
        public ObservableCollection<UnusedAppSortByViewModel> UnusedAppSortByViewModels { get; } = new ObservableCollection<UnusedAppSortByViewModel>();
        /// <summary>
        /// Computed on each read; its change is raised by UpdateAppList.
        /// </summary>
        public int AppCount => UnusedAppViewModels.Count;
        /// <summary>
        /// Asked of the service on every read; EnableLastAccessTime raises its change after
        /// enabling.
        /// </summary>
        public bool IsLastAccessEnabled => _unusedAppService.IsLastAccessTimeEnabled();

        /// <summary>
        /// Default view over UnusedAppViewModels; sorting happens here, while the underlying
        /// collection keeps its insertion order.
        /// </summary>
        public ICollectionView SortedUnusedAppViewModels { get; private set; }

        public ICommand CancelScanCommand { get; }
        public ICommand StartScanCommand { get; }
        public ICommand RefreshScanCommand { get; }
        public ICommand EnableLastAccessTimeCommand { get; }

        #endregion

        #region constructors

        public UninstallingViewModel(WashAndGoBaseViewModel washAndGoBaseViewModel, IAbLog log, ILanguage language, Dispatcher dispatcher)
        {
            _washAndGoBaseViewModel = washAndGoBaseViewModel;
            _log = log;
            _language = language;

            _dispatcher = dispatcher;
            _unusedAppService = new UnusedAppService(_log);
            _unusedAppService.AppListEventCompleted += OnAppListEventCompleted;
            _unusedAppService.AppListProgressEventUpdated += OnAppListProgressEventUpdated;
            _unusedAppService.AppListEventCancelled += OnAppListEventCancelled;
            _unusedAppService.ProgramUninstalledEvent += OnProgramUninstalledEventCompleted;

            // The initial LastUsedDate sort matches the Date option selected below, so the view is
            // already sorted before SelectedSortByItem is assigned.
            SortedUnusedAppViewModels = CollectionViewSource.GetDefaultView(UnusedAppViewModels);
            SortedUnusedAppViewModels.SortDescriptions.Add(new SortDescription("LastUsedDate", ListSortDirection.Ascending));

            // Adds one sort option for each SortByUninstallType value.
            foreach (SortByUninstallType sortByType in Enum.GetValues(typeof(SortByUninstallType)).Cast<SortByUninstallType>())
            {
                UnusedAppSortByViewModels.Add(new UnusedAppSortByViewModel(sortByType));
            }
            // Assigning through the property calls SortCollection, which replaces the initial sort
            // description with the same one.
            SelectedSortByItem = UnusedAppSortByViewModels.FirstOrDefault(x => x.SortByItemType == SortByUninstallType.Date);

            StartScanCommand = new RelayCommand(async (x) => await StartScan());
            RefreshScanCommand = new RelayCommand(async (x) => await RefreshScan(x));
            CancelScanCommand = new RelayCommand(CancelScan, CanCancel);
            EnableLastAccessTimeCommand = new RelayCommand(EnableLastAccessTime);
        }

        #endregion

        #region private function
        private bool CanCancel(object obj)
        {
            return !_isCancelled;
        }

        private void CancelScan(object x)
        {
            _log?.Info($"Requested cancelling scan for unused apps");

            // The flag disables the command right away; Step goes back to Introducing only when
            // the service raises its cancelled event.
            _isCancelled = true;
            _cancellationTokenSource?.Cancel();
        }

        private void EnableLastAccessTime(object obj)
        {
            // Only a successful enable refreshes IsLastAccessEnabled and shows the confirmation
            // box; a false return does nothing.
            var enabled = _unusedAppService.EnableLastAccessTime();
            if (enabled)
            {
                InvokePropertyChanged(nameof(IsLastAccessEnabled));
                MessageBoxServiceHelper.Instance?.Show("WashAndGo.Tools.Uninstall.LastAccessTime.Enabled.Title", "WashAndGo.Tools.Uninstall.LastAccessTime.Enabled.Desc");
            }
        }

        /// <see cref="UnusedAppService.ProgramUninstalledEvent"/>
        private void OnProgramUninstalledEventCompleted(object sender, ProgramUninstalledEventArgs e)
        {
            // remove program from unused app list if folder is deleted (Uninstalled)
            var program = UnusedAppViewModels.FirstOrDefault(app => app.Name.Equals(e.AppName));
            // The app is dropped only when its install folder is gone. If no app has that name,
            // program is null, Directory.Exists(null) returns false, and Remove(null) finds
            // nothing, leaving the list as it is.
            if (!Directory.Exists(program?.InstallPath))
            {
                // Invoke runs the removal on the dispatcher's thread because the collection backs
                // a WPF view, whichever thread raises the event.
                _dispatcher.Invoke(() =>
                {
                    UnusedAppViewModels.Remove(program);
                });
            }
        }

        /// <see cref="UnusedAppService.AppListEventCancelled"/>
        private void OnAppListEventCancelled(object sender, EventArgs e)
        {
            _log?.Info($"Cancelling scan for unused apps completed");

            _dispatcher.Invoke(() =>
            {
                Step = UninstallingProgressStep.Introducing;
            });
        }

        /// <see cref="UnusedAppService.AppListProgressEventUpdated"/>
        private void OnAppListProgressEventUpdated(object sender, ProgressUpdatedEventArgs e)
        {
            _dispatcher.Invoke(() =>
            {
                // Updates that arrive during a refresh are ignored, so Progress and Step stay on
                // the finished list instead of switching back to the scan view.
                if (!e.IsRefreshing)
                {
                    Progress = e.ProgressPercentage;
                    Step = e.Step;
                }
            });
        }

        /// <see cref="UnusedAppService.AppListEventCompleted"/>
        private void OnAppListEventCompleted(object sender, UnusedAppListCompletedEventArgs e)
        {
            _log?.Info($"List of apps {e?.AppList?.Count}");

            Step = UninstallingProgressStep.DetectingFinished;
            _dispatcher.Invoke(() =>
            {
                // Clearing before UpdateAppList means a refresh replaces the list rather than
                // appending to it; IsRefreshing is reset in the same dispatched step.
                UnusedAppViewModels.Clear();
                UpdateAppList(e?.AppList);
                IsRefreshing = false;
            });
        }

        private void UpdateAppList(System.Collections.Generic.List<Model.InstalledAppInfoEx> appList)
        {
            // A null or empty list adds nothing but still raises AppCount below, so after the
            // Clear the count shown drops to zero.
            if (appList != null && appList.Any())
            {
                foreach (var item in appList)
                {
                    // Each item receives the shared service instance for its own uninstall
                    // command.
                    UnusedAppViewModels.Add(new UnusedAppViewModel(_language, item, _unusedAppService));
                }

                SortCollection();
            }

            InvokePropertyChanged(nameof(AppCount));
        }

        private void SortCollection()
        {
            // Requires SelectedSortByItem to be non-null. Exactly one sort description is kept:
            // name A to Z, size largest first, or last use oldest first; any other type leaves the
            // view unsorted. The strings must match property names of UnusedAppViewModel.
            SortedUnusedAppViewModels.SortDescriptions.Clear();
            switch (SelectedSortByItem.SortByItemType)
            {
                case SortByUninstallType.Name:
                    SortedUnusedAppViewModels.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    break;
                case SortByUninstallType.Size:
                    SortedUnusedAppViewModels.SortDescriptions.Add(new SortDescription("Size", ListSortDirection.Descending));
                    break;
                case SortByUninstallType.Date:
                    SortedUnusedAppViewModels.SortDescriptions.Add(new SortDescription("LastUsedDate", ListSortDirection.Ascending));
                    break;
                default:
                    break;
            }
            SortedUnusedAppViewModels.Refresh();

            InvokePropertyChanged(nameof(UnusedAppViewModels));
            InvokePropertyChanged(nameof(SortedUnusedAppViewModels));
        }

        private async Task StartScan()
        {
            _log?.Info($"Starting scanning for the unused apps");

            // Resets the cancel flag so CanCancel enables the command again, clears old results
            // and shows the scanning step before the service starts.
            _isCancelled = false;
            UnusedAppViewModels.Clear();
            Step = UninstallingProgressStep.Scanning;

            _cancellationTokenSource = new CancellationTokenSource();
            // Passes the current IsRefreshing flag to the service together with the new token.
            await _unusedAppService.FetchAppListInfo(_cancellationTokenSource.Token, IsRefreshing);
        }

        private async Task RefreshScan(object x)
        {
            _log?.Info($"Refreshing List for the unused apps");

            // Set before the call and cleared in OnAppListEventCompleted. The token comes from the
            // last StartScan, so a refresh before any scan finds _cancellationTokenSource null.
            IsRefreshing = true;
            await _unusedAppService.FetchAppListInfo(_cancellationTokenSource.Token, IsRefreshing);
        }

        #endregion
    }

}
