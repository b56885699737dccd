using System.Windows.Controls;

namespace WashAndGo.View.Controls.Icons
{
    /// <summary>
    ///     Interaction logic for ArrowDownIcon.xaml
    /// </summary>
    public partial class ArrowDownIcon : UserControl
    {
        public ArrowDownIcon()
        {
            // InitializeComponent must run first; until it does, the named field Pfad_211 stays
            // null.
            InitializeComponent();
        }
    }
}
