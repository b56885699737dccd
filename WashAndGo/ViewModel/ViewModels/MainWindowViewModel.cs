/*
 * Holds the main window's state: the selected view name, the dialog overlay flag, the statistics
 * overlay flags and the window's minimize and close commands. ShowViewCommand takes a view name as
 * a string and sets SelectedView. For two names it also starts work in other view models, which it
 * reaches through the shared WashAndGoBaseViewModel. Construction creates the commands first,
 * then, outside the designer, reads the debug mode and selects the dashboard.
 */
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbDefault;
using WashAndGo.ViewModel.Language;
using System.Threading;
using AbRegistration;
using WashAndGo.Commons.Interfaces;
using MessageBoxButton = System.Windows.MessageBoxButton;

namespace WashAndGo.ViewModel.ViewModels
{
    public class MainWindowViewModel : BaseViewModel, IDialogHost
    {
        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;

        /// <summary>
        /// View names are plain strings; ShowView also compares against its own literal names for
        /// the selection and duplicates views.
        /// </summary>
        public readonly string CleaningView = "Cleaning";
        public readonly string BackupsAndResultsView = "Backup";
        public readonly string SettingsView = "Settings";
        public readonly string DevView = "Dev";
        public readonly string AutomationView = "Automation";
        public readonly string DashboardView = "Dashboard";

        private bool _showDialog;
        private string _selectedView;

        public bool IsDebug { get; set; }

        private bool _isStatisticsShown;
        private bool _showStatisticsButton = true;

        /// <summary>
        /// Nobody is registered: the free version.
        /// </summary>
        public bool IsFreeVersion => string.IsNullOrEmpty(AbRegistrationFacade.GetUserEmail());

        public bool IsStatisticsShown
        {
            get => _isStatisticsShown;
            set => SetProperty(ref _isStatisticsShown, value);
        }

        public bool ShowStatisticsButton
        {
            get => _showStatisticsButton;
            set => SetProperty(ref _showStatisticsButton, value);
        }

        public string SelectedView
        {
            get => _selectedView;
            set
            {
                // Any view change clears the cancelled flag, so a cancelled cleaning scan never
                // carries over into the next visit, and closes the statistics, which lie over every view.
                SetProperty(ref _selectedView, value);
                _washAndGoBaseViewModel.CleaningViewModel.ScanCancelled = false;
                IsStatisticsShown = false;
                ShowStatisticsButton = true;
            }
        }

        public string DefaultMainView => DashboardView;

        public bool ShowDialog
        {
            get => _showDialog;
            set => SetProperty(ref _showDialog, value);
        }

        #region Commands

        public ICommand MinimizeCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand ShowViewCommand { get; set; }

        #endregion

        #region Constructor

        public MainWindowViewModel(WashAndGoBaseViewModel washAndGoBaseViewModel)
        {
            _washAndGoBaseViewModel = washAndGoBaseViewModel;
            InitCommands();

            // Returning here leaves IsDebug false and SelectedView null in the designer, without
            // touching AbstractApplication.
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            IsDebug = AbstractApplication.AppInformation.DebugMode;

            // Goes through the setter, which touches CleaningViewModel, so the base view model
            // must have created that one before this constructor runs.
            SelectedView = DefaultMainView;
        }

        #endregion

        #region Methods

        private void InitCommands()
        {
            MinimizeCommand = new RelayCommand(Minimize);
            CloseCommand = new RelayCommand(Close);
            ShowViewCommand = new RelayCommand(ShowView);
        }

        private static void Minimize(object obj)
        {
            // Only a Window passed as the command parameter is minimized; any other value is
            // ignored.
            if (!(obj is Window wnd))
            {
                return;
            }

            wnd.WindowState = WindowState.Minimized;
        }

        private static void Close(object obj)
        {
            if (obj is Window wnd)
            {
                wnd.Close();
            }
        }

        private void ShowView(object obj)
        {
            // A parameter that is not a string sets SelectedView to null, and no case below
            // matches.
            SelectedView = obj as string;

            switch (SelectedView)
            {
                case "CleaningSelectionView":
                    _washAndGoBaseViewModel.CleaningSelectionViewModel.LoadRules();
                    break;
                case "FindDuplicatesView":
                    // Skipped while a scan or deletion is still running, so returning to the view
                    // does not restart or interrupt it.
                    if (!_washAndGoBaseViewModel.FindDuplicatesViewModel.Scanning &&
                        !_washAndGoBaseViewModel.FindDuplicatesViewModel.Deleting)
                    {
                        _washAndGoBaseViewModel.FindDuplicatesViewModel.PrepareScanUI();
                        // PrepareScanUI runs at once. Scan is queued on the UI dispatcher with
                        // BeginInvoke about 400 ms later from a pool thread, so ShowView returns
                        // immediately and the prepared view can render first.
                        ThreadPool.QueueUserWorkItem(b =>
                        {
                            Thread.Sleep(400);
                            Application.Current.Dispatcher.BeginInvoke((ThreadStart) delegate
                            {
                                _washAndGoBaseViewModel.FindDuplicatesViewModel.Scan();
                            });
                        });
                    }

                    break;
            }
        }

        #endregion
    }
}
