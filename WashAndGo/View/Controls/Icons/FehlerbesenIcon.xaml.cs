using System.Windows.Controls;

namespace WashAndGo.View.Controls.Icons
{
    /// <summary>
    /// The icon of the program's message boxes (a blank placeholder: its drawing is not here).
    /// </summary>
    public partial class FehlerbesenIcon : UserControl
    {
        public FehlerbesenIcon()
        {
            InitializeComponent();
        }
    }
}
