using System.Windows.Controls;

namespace WashAndGo.View.Views
{
    /// <summary>
    /// The backup options of the settings screen.
    /// </summary>
    public partial class BackupSettingsView : UserControl
    {
        public BackupSettingsView()
        {
            InitializeComponent();
        }
    }
}
