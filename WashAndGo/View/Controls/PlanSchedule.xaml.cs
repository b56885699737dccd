using System.Windows.Controls;

namespace WashAndGo.View.Controls
{
    /// <summary>
    /// Interaction logic for PlanSchedule.xaml
    /// </summary>
    public partial class PlanSchedule : UserControl
    {
        /// <summary>
        /// Loads the XAML markup; named elements stay null before this call.
        /// </summary>
        public PlanSchedule()
        {
            this.InitializeComponent();
        }
    }
}
