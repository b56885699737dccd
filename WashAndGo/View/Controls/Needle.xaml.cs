using System.Windows.Controls;

namespace WashAndGo.View.Controls
{
    /// <summary>
    /// The needle of a gauge; its angle is that of the named rotation.
    /// </summary>
    public partial class Needle : UserControl
    {
        public Needle()
        {
            InitializeComponent();
        }
    }
}
