/*
 * Root view model that creates each sub view model once. It passes itself, and usually the log, so
 * the children reach each other through its properties. The order of creation matters, because
 * some constructors read siblings that must already exist. It also exposes application flags, and
 * ShowDialog puts a view into the message-box layer of the main window while
 * MainWindowViewModel.ShowDialog is true.
 */
using System.Windows;
using System.Windows.Threading;
using AbGui.Controls.Dialogs.AbMessageBox;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Commons.Interfaces;
using WashAndGo.ViewModel.Helper;
using WashAndGo.ViewModel.Language;
using WashAndGo.Model;

namespace WashAndGo.ViewModel.ViewModels
{
    public class WashAndGoBaseViewModel : BaseViewModel
    {
        #region Lock objects

        /// <summary>
        /// One lock instance for the whole process, reachable through the class as a static field.
        /// </summary>
        public static object SHREDDER_LOCK = new object();

        #endregion

        #region Lanvenex

        /// <summary>
        /// Both values are read from App on every access and are not cached.
        /// </summary>
        public bool IsLanvenex => App.IsLanvenex;
        public bool IsLanvenexOnline => App.IsLanvenexOnline;

        #endregion

        #region General

        public string AppName => AbstractApplication.AppInformation.AppName;

        #endregion

        #region Sub ViewModels

        public DashboardViewModel DashboardViewModel { get; set; }
        public CleaningViewModel CleaningViewModel { get; set; }
        public BackupsAndResultsViewModel BackupsAndResultsViewModel { get; set; }
        public AutomationViewModel AutomationViewModel { get; set; }
        public ToolsAndHelperViewModel ToolsAndHelperViewModel { get; set; }
        public FindDuplicatesViewModel FindDuplicatesViewModel { get; set; }
        public MainWindowViewModel MainWindowViewModel { get; set; }
        public SettingsViewModel SettingsViewModel { get; set; }
        public CleaningSelectionViewModel CleaningSelectionViewModel { get; set; }
        public CleaningExceptionsViewModel CleaningExceptionsViewModel { get; set; }
        public WashAndGoViewModel WashAndGoViewModel { get; set; }
        public DevViewModel DevViewModel { get; set; }
        public BackupSettingsViewModel BackupSettingsViewModel { get; set; }
        public CleaningResultViewModel CleaningResultViewModel { get; set; }       
        public StatisticsViewModel StatisticsViewModel { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WashAndGoBaseViewModel"/> class.
        /// </summary>
        public WashAndGoBaseViewModel(IAbLog log)
        {
            // While this constructor runs, the properties below the current line are still null,
            // so a child can use only siblings assigned before it.
            DashboardViewModel = new( this, log );
            CleaningViewModel = new( this, log );
            BackupsAndResultsViewModel = new( this, log );
            // The plans of the automation screen listen to the settings, so these come first.
            SettingsViewModel = new( this );
            AutomationViewModel = new( this, log );
            ToolsAndHelperViewModel = new( this, log );
            FindDuplicatesViewModel = new( this, log );
            // Its constructor sets SelectedView, which writes CleaningViewModel.ScanCancelled, so
            // CleaningViewModel has to exist before this line.
            MainWindowViewModel = new( this );
            // The result step of the cleaning reads the statistics, which read the main window's commands.
            StatisticsViewModel = new( log, this, CleaningViewModel.CleaningResultService, Dispatcher.CurrentDispatcher );
            CleaningSelectionViewModel = new( this, log );
            CleaningExceptionsViewModel = new( this );
            // This one gets neither the base view model nor the log.
            WashAndGoViewModel = new();
            DevViewModel = new( this, log );
            BackupSettingsViewModel = new( this );
            CleaningResultViewModel = new( log );
        }

        #endregion

        /// <summary>
        /// Shows a view with the given data context in the dialog layer of the main window.
        /// </summary>
        public void ShowDialog(FrameworkElement view, object dataContext)
        {
            // The data context is set before the overlay flag and the dialog, so the view binds to
            // it as soon as it is shown.
            view.DataContext = dataContext;
            MainWindowViewModel.ShowDialog = true;
            // The callback clears the overlay flag when the dialog closes, whatever result it
            // returns.
            AbMessageBox.ShowInternal(view, owner: Application.Current.MainWindow, callback: result => MainWindowViewModel.ShowDialog = false);
        }
    }
}
