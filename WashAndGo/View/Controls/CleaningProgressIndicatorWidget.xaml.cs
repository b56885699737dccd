/*
 * Code-behind for a user control; its constructor only loads the XAML-defined layout and adds no
 * behavior.
 */
using System.Windows.Controls;

namespace WashAndGo.View.Controls
{
    /// <summary>
    /// Interaction logic for CleaningProgressIndicatorWidget.xaml
    /// </summary>
    public partial class CleaningProgressIndicatorWidget : UserControl
    {
        public CleaningProgressIndicatorWidget()
        {
            this.InitializeComponent();
        }
    }
}
