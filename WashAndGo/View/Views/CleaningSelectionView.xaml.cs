using System.Windows.Controls;

namespace WashAndGo.View.Views
{
    /// <summary>
    /// The applications the cleaner takes in; its DataContext is the CleaningSelectionViewModel.
    /// </summary>
    public partial class CleaningSelectionView : UserControl
    {
        public CleaningSelectionView()
        {
            InitializeComponent();
        }
    }
}
