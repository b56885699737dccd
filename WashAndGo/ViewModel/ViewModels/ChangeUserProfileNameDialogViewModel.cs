/*
 * Backs the nested dialog that edits the user's profile name. The name field starts as the parent
 * UserProfileDialogViewModel's current name. Confirming hands the edited name to the parent, which
 * updates itself, the dashboard and the stored name, and then raises ButtonClicked with OK. Cancel
 * raises ButtonClicked with Cancel and leaves the parent untouched. The edited text stays in this
 * view model until the user confirms.
 */
using AbCommons.ViewModels;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using AbLog.Commons.Interfaces;
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;

namespace WashAndGo.ViewModel.ViewModels
{
    public class ChangeUserProfileNameDialogViewModel : BaseViewModel, IAbMessageBoxResultCommand
    {
        private readonly IAbLog _log;

        private readonly UserProfileDialogViewModel _userProfileDialogViewModel;

        private string _userName;




        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public event ButtonClicked ButtonClicked;

        public ICommand CancelCommand { get; }

        public ICommand UpdateProfileNameCommand { get; }

        public ChangeUserProfileNameDialogViewModel(IAbLog log, UserProfileDialogViewModel userProfileDialogViewModel)
        {
            _log = log;

            _userProfileDialogViewModel = userProfileDialogViewModel;

            // Working on a copy means typing in the field doesn't change the parent dialog until
            // the user confirms.
            UserName = userProfileDialogViewModel.UserName;

            CancelCommand = new RelayCommand(o => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Cancel)));
            UpdateProfileNameCommand = new RelayCommand(UpdateProfileName);
        }

        private void UpdateProfileName(object obj)
        {
            // The parent is updated before OK is raised, so the dialog has already applied the
            // name when it closes.
            _userProfileDialogViewModel.UpdateProfileName(UserName);

            ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.OK));
        }
    }
}
