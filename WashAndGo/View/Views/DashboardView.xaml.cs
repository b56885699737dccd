/*
 * WPF user control code-behind that only initializes its XAML-defined layout.
 */
using System.Windows.Controls;

namespace WashAndGo.View.Views
{
    public partial class DashboardView : UserControl
    {
        public DashboardView()
        {
            InitializeComponent();
        }
    }
}
