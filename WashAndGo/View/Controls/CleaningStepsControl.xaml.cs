using System.Windows.Controls;

namespace WashAndGo.View.Controls
{
    /// <summary>
    /// Interaction logic for CleaningStepsControl.xaml
    /// </summary>
    public partial class CleaningStepsControl : UserControl
    {
        /// <summary>
        /// Loads the XAML markup; named elements are null until this call returns.
        /// </summary>
        public CleaningStepsControl()
        {
            this.InitializeComponent();
        }
    }
}
