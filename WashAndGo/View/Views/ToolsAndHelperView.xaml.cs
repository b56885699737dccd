/*
 * WPF user control whose code-behind only loads the layout declared in XAML.
 */
using System.Windows.Controls;

namespace WashAndGo.View.Views
{
    public partial class ToolsAndHelperView : UserControl
    {
        public ToolsAndHelperView()
        {
            InitializeComponent();
        }
    }
}
