using System.Windows;
using System.Windows.Controls;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo.View.Views
{
    /// <summary>
    /// The backups and the reports of the cleanings, each with what can be done with it.
    /// </summary>
    public partial class BackupsAndResultsView : UserControl
    {
        public BackupsAndResultsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Searches the backup of the protocol for files whose name holds the text beside the button.
        /// </summary>
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.DataContext is ProtocolViewModel protocolViewModel)
                protocolViewModel.SearchForFiles(button.Tag as string ?? string.Empty);
        }
    }
}
