using System.Windows.Controls;

namespace WashAndGo.View.Dialogs
{
    /// <summary>
    /// Changes the name shown on the dashboard.
    /// </summary>
    public partial class ChangeUserProfileNameDialog : UserControl
    {
        public ChangeUserProfileNameDialog()
        {
            InitializeComponent();
        }
    }
}
