using System.Windows;
using AbGui.Controls.Dialogs.AbMessageBox;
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
    }
}
