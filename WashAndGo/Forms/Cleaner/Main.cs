using System;
using System.Windows;
using System.Windows.Controls;
using GuiUtils;
using WashAndGo.Api;
using WashAndGo.View.Views;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo.Forms.Cleaner
{
    /// <summary>
    /// The older cleaner form: it shows the cleaning screen, and its scan, cleaning and results are
    /// those of the cleaning screen's view model, so both run one scan.
    /// </summary>
    public class Main : UserControl
    {
        /// <summary>
        /// Set when the user started the scan.
        /// </summary>
        public static bool scanStartedTroughButton;

        private static CleaningViewModel CleaningViewModel => ((WashAndGoBaseViewModel)Application.Current.MainWindow.DataContext).CleaningViewModel;

        /// <summary>
        /// Raised when a cleanup has finished (the cleaning screen's CleaningDone).
        /// </summary>
        public static event EventHandler CleaningDone
        {
            add => CleaningViewModel.CleaningDone += value;
            remove => CleaningViewModel.CleaningDone -= value;
        }

        /// <summary>
        /// The search of the last scan; null before the first.
        /// </summary>
        public static Search CurrentSearch => CleaningViewModel.WgoApiService.Search;

        /// <summary>
        /// The cleaner of the last cleanup; null before the first.
        /// </summary>
        public static WashAndGo.Api.Cleaner Cleaner => CleaningViewModel.WgoApiService.Cleaner;

        public FormSwitcher FormSwitcher { get; set; }

        public Main()
        {
            Content = new CleaningView { DataContext = CleaningViewModel };
        }

        /// <summary>
        /// Starts a scan on the cleaning screen, when it can start one.
        /// </summary>
        public static void StartScanProcedure()
        {
            var startScanCommand = CleaningViewModel.StartScanCommand;
            if (startScanCommand.CanExecute(null))
            {
                startScanCommand.Execute(null);
                App.MainViewModel.CurrentSearch = CurrentSearch;
            }
        }

        /// <summary>
        /// Cleans with the choices of the cleaning screen's options step, when it can clean.
        /// </summary>
        public static void StartCleaning()
        {
            var startCleanupCommand = CleaningViewModel.OptionsStepViewModel.StartCleanupCommand;
            if (startCleanupCommand.CanExecute(null))
            {
                startCleanupCommand.Execute(null);
            }
        }
    }
}
