using System.Windows;
using System.Windows.Controls;
using WashAndGo.View.Controls;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo.View.Views
{
    /// <summary>
    /// The duplicate finder. A folder chosen in the folder dialog goes to the view model's
    /// AddFolderCommand.
    /// </summary>
    public partial class FindDuplicatesView : UserControl
    {
        public FindDuplicatesView()
        {
            InitializeComponent();
        }

        private void AddFolder_Click(object sender, RoutedEventArgs e)
        {
            var openFolderDialog = new OpenFolderDialog();
            if (openFolderDialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                ((FindDuplicatesViewModel)DataContext).AddFolderCommand.Execute(openFolderDialog.DirectoryPath);
            }
        }
    }
}
