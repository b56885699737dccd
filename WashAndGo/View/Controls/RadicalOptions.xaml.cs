using System.Windows.Controls;

namespace WashAndGo.View.Controls
{
    /// <summary>
    /// Interaction logic for RadicalOptions.xaml
    /// </summary>
    public partial class RadicalOptions : UserControl
    {
        /// <summary>
        /// The check boxes are declared by name in XAML, and this class adds no behaviour.
        /// </summary>
        public RadicalOptions()
        {
            InitializeComponent();
        }
    }
}
