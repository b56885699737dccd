using System;
using System.Linq;
using System.Windows;
using AbGui.Controls.Dialogs.AbMessageBox;
using WashAndGo.Forms.Dialog;
using WashAndGo.Helper;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo
{
    /// <summary>
    /// The main window: navigation, the screen of the selected view and the dialog layer, bound to the
    /// root view model.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The view name under which the window shows the onboarding tour; the tour ends by showing
        /// another view.
        /// </summary>
        public const string OnboardingView = "Onboarding";

        public MainWindow(WashAndGoBaseViewModel washAndGoBaseViewModel, OnboardingViewModel onboardingViewModel)
        {
            OnboardingViewModel = onboardingViewModel;
            InitializeComponent();
            DataContext = washAndGoBaseViewModel;
            // Message boxes can be shown in the window's panel by its name while the window is open.
            Loaded += (sender, e) => AbMessageBox.CustomAddedMessageBoxPanels.Add(MainWindowMessageBoxPanel);
            Closed += (sender, e) => AbMessageBox.CustomAddedMessageBoxPanels.Remove(MainWindowMessageBoxPanel);
        }

        /// <summary>
        /// The tour shown on the first start; null when it is not shown.
        /// </summary>
        public OnboardingViewModel OnboardingViewModel { get; }

        private static WashAndGoBaseViewModel BaseViewModel => (WashAndGoBaseViewModel)Application.Current.MainWindow.DataContext;

        /// <summary>
        /// The older screens' switches: the settings, cleaning and automation screens of the
        /// navigation.
        /// </summary>
        public static void SwitchToSettings() => ShowView(mainWindowViewModel => mainWindowViewModel.SettingsView);

        public static void SwitchToAnalyze() => ShowView(mainWindowViewModel => mainWindowViewModel.CleaningView);

        public static void SwitchToAutomatisation() => ShowView(mainWindowViewModel => mainWindowViewModel.AutomationView);

        private static void ShowView(Func<MainWindowViewModel, string> viewName)
        {
            var mainWindowViewModel = BaseViewModel.MainWindowViewModel;
            mainWindowViewModel.ShowViewCommand.Execute(viewName(mainWindowViewModel));
        }

        /// <summary>
        /// Shows the review of a scan's results in the dialog layer until it is done or cancelled.
        /// </summary>
        public static void SwitchToDialog(CheckSearchResult dialog)
        {
            BaseViewModel.ShowDialog(dialog, dialog.DataContext);
        }

        /// <summary>
        /// The settings screen while it is shown, else null.
        /// </summary>
        public View.UserControls.Settings getSettingsControl()
        {
            // The screen of a newly selected view is made in the next layout pass.
            UpdateLayout();
            return this.FindVisualChildren<View.UserControls.Settings>().FirstOrDefault();
        }
    }
}
