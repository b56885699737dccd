using System.Windows.Controls;

namespace WashAndGo.View.Views
{
    /// <summary>
    /// The cleaning wizard; its DataContext is the CleaningViewModel, whose Status picks the step.
    /// </summary>
    public partial class CleaningView : UserControl
    {
        public CleaningView()
        {
            InitializeComponent();
        }
    }
}
