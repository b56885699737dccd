using System.Windows;
using System.Windows.Controls;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo.View.Dialogs
{
    /// <summary>
    /// Asks twice for the password of the backups; a password box cannot be bound, so its text is
    /// handed to the view model here.
    /// </summary>
    public partial class EnterBackupPassordDialogView : UserControl
    {
        public EnterBackupPassordDialogView()
        {
            InitializeComponent();
        }

        private void PasswordInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is EnterBackupPassordDialogViewModel viewModel)
            {
                viewModel.Password = PasswordInput.Password;
                viewModel.PasswordRepeated = PasswordRepeatedInput.Password;
            }
        }
    }
}
