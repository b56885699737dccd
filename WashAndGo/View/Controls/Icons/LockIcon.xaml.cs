using System.Windows.Controls;

namespace WashAndGo.View.Controls.Icons
{
    /// <summary>
    ///     Interaction logic for LockIcon.xaml
    /// </summary>
    public partial class LockIcon : UserControl
    {
        public LockIcon()
        {
            // InitializeComponent must run first; until then the canvas and its four named paths
            // stay null.
            InitializeComponent();
        }
    }
}
