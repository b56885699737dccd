using System.Windows.Controls;

namespace WashAndGo.View.Dialogs
{
    /// <summary>
    /// Chooses a new backup folder and whether the existing backups move there.
    /// </summary>
    public partial class ChangeBackupDirectoryDialogView : UserControl
    {
        public ChangeBackupDirectoryDialogView()
        {
            InitializeComponent();
        }
    }
}
