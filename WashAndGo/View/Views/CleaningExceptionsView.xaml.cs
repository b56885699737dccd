/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace WashAndGo.View.Views
{
    public partial class CleaningExceptionsView : UserControl
    {
        public CleaningExceptionsView()
        {
            InitializeComponent();
        }
    }
}
