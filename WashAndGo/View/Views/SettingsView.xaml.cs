using System.Windows.Controls;

namespace WashAndGo.View.Views
{
    /// <summary>
    /// The settings screen: general settings, backup settings and support.
    /// </summary>
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Scrolls the backup settings into view.
        /// </summary>
        public void ScrollToBackupBehaviour()
        {
            backupSettings.BringIntoView();
        }
    }
}
