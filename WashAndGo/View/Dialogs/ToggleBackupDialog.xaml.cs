using System.Windows.Controls;

namespace WashAndGo.View.Dialogs
{
    /// <summary>
    /// Shown when the backup is switched on for one cleaning; its data context is the dashboard,
    /// which keeps whether it is shown again.
    /// </summary>
    public partial class ToggleBackupDialog : UserControl
    {
        public ToggleBackupDialog()
        {
            InitializeComponent();
        }
    }
}
