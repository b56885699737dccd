using System.Windows.Controls;

namespace WashAndGo.View.Views
{
    /// <summary>
    /// The statistics of the last and of all cleanings; its DataContext is the StatisticsViewModel.
    /// </summary>
    public partial class StatisticsView : UserControl
    {
        public StatisticsView()
        {
            InitializeComponent();
        }
    }
}
