using System.Windows.Controls;

namespace WashAndGo.View.Controls.Icons
{
    /// <summary>
    ///     Interaction logic for ArrowUpIcon.xaml
    /// </summary>
    public partial class ArrowUpIcon : UserControl
    {
        public ArrowUpIcon()
        {
            // InitializeComponent must run first; until it does, the named field Pfad_211 stays
            // null.
            InitializeComponent();
        }
    }
}
