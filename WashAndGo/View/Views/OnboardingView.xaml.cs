using System.Windows.Controls;

namespace WashAndGo.View.Views
{
    /// <summary>
    /// The five-step tour; its DataContext is the OnboardingViewModel.
    /// </summary>
    public partial class OnboardingView : UserControl
    {
        public OnboardingView()
        {
            InitializeComponent();
        }
    }
}
