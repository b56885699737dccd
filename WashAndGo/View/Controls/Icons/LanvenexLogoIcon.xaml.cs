/*
 * Code-behind for a logo icon control; it only loads the control's markup.
 */
using System.Windows.Controls;

namespace WashAndGo.View.Controls.Icons
{
    public partial class LanvenexLogoIcon : UserControl
    {
        public LanvenexLogoIcon()
        {
            InitializeComponent();
        }
    }
}
