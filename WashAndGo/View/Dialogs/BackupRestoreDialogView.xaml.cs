using System.Windows;
using System.Windows.Controls;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo.View.Dialogs
{
    /// <summary>
    /// Restores a backup to its original place or to a chosen folder; a password box cannot be
    /// bound, so its text is handed to the view model here.
    /// </summary>
    public partial class BackupRestoreDialogView : UserControl
    {
        public BackupRestoreDialogView()
        {
            InitializeComponent();
        }

        private void PasswordInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is BackupRestoreViewModel viewModel)
                viewModel.Password = PasswordInput.Password;
        }
    }
}
