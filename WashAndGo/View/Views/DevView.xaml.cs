using System.Windows.Controls;

namespace WashAndGo.View.Views
{
    /// <summary>
    /// The developer screen, reached from the main window's navigation in debug builds.
    /// </summary>
    public partial class DevView : UserControl
    {
        public DevView()
        {
            InitializeComponent();
        }
    }
}
