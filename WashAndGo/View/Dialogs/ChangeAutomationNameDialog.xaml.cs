using System.Windows.Controls;

namespace WashAndGo.View.Dialogs
{
    /// <summary>
    /// Renames a cleaning plan.
    /// </summary>
    public partial class ChangeAutomationNameDialog : UserControl
    {
        public ChangeAutomationNameDialog()
        {
            InitializeComponent();
        }
    }
}
