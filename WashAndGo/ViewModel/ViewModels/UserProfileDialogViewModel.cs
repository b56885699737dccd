/*
 * Backs the user profile dialog, which shows and edits the profile image and name. It loads both
 * from WindowsProfileService on construction. Each change writes the new value to its own property
 * and pushes it to DashboardViewModel, so both views agree. Image changes and resets, and name
 * resets, get their new value from the service. Editing the name opens a nested
 * ChangeUserProfileNameDialog, which calls back into the public UpdateProfileName once the user
 * confirms.
 */
using AbCommons.Commands;
using AbCommons.Images;
using AbCommons.ViewModels;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using AbLog.Commons.Interfaces;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using AbGui.Controls.Dialogs.AbMessageBox;
using WashAndGo.Services;
using WashAndGo.View.Dialogs;

namespace WashAndGo.ViewModel.ViewModels
{
    public class UserProfileDialogViewModel : BaseViewModel, IAbMessageBoxResultCommand
    {
        private readonly IAbLog _log;

        private readonly WindowsProfileService _windowsProfileService;

        private readonly DashboardViewModel _dashboardViewModel;


        private BitmapImage _userImage;

        private string _userName;

        public BitmapImage UserImage
        {
            get => _userImage;
            set => SetProperty(ref _userImage, value);
        }

        


        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public event ButtonClicked ButtonClicked;

        public ICommand CancelCommand { get; }

        public ICommand ResetProfileImageCommand { get; }

        public ICommand ResetProfileNameCommand { get; }

        public ICommand UpdateProfileImageCommand { get; }

        public ICommand UpdateProfileNameCommand { get; }

        public UserProfileDialogViewModel(IAbLog log, WindowsProfileService windowsProfileService, DashboardViewModel dashboardViewModel)
        {
            _log = log;
            _windowsProfileService = windowsProfileService;
            _dashboardViewModel = dashboardViewModel;

            // The initial values come straight from the service, so a custom image or name the
            // service returns shows up when the dialog opens.
            UserImage = _windowsProfileService.GetProfileImage();
            UserName = _windowsProfileService.GetProfileName();

            CancelCommand = new RelayCommand(o => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Cancel)));
            ResetProfileImageCommand = new RelayCommand(ResetProfileImage);
            ResetProfileNameCommand = new RelayCommand(ResetProfileName);
            UpdateProfileImageCommand = new RelayCommand(UpdateProfileImage);
            UpdateProfileNameCommand = new RelayCommand(UpdateProfileName);
        }


        /// <summary>
        /// Called by ChangeUserProfileNameDialogViewModel after the user confirms. It sets the
        /// displayed name, updates the dashboard, and asks the service to store the name.
        /// </summary>
        public void UpdateProfileName(string userName)
        {
            UserName = userName;
            _dashboardViewModel.UpdateUserProfileName(userName);
            _windowsProfileService.SaveCustomName(userName);
        }



        private void ResetProfileImage(object obj)
        {
            // The service returns the image to show after the reset, and the same image is passed
            // to the dashboard so both stay in step.
            UserImage = _windowsProfileService.ResetCustomImage();
            _dashboardViewModel.UpdateUserProfileImage(UserImage);
        }

        private void ResetProfileName(object obj)
        {
            // The name the service returns after the reset is used both here and on the dashboard.
            UserName = _windowsProfileService.ResetCustomName();
            _dashboardViewModel.UpdateUserProfileName(UserName);
        }

        private void UpdateProfileImage(object obj)
        {
            // The path from the file dialog goes straight to SaveCustomImage, and whatever image
            // the service returns becomes the new UserImage and dashboard image.
            var path = _windowsProfileService.ShowImageFileDialog();

            UserImage = _windowsProfileService.SaveCustomImage(path);
            _dashboardViewModel.UpdateUserProfileImage(UserImage);
        }

        /// <summary>
        /// This overload takes an object so it fits RelayCommand, and it opens the edit dialog
        /// instead of changing the name. It passes this view model as the parent, and the panelId
        /// points at the panel that UserProfileDialog registers while loaded.
        /// </summary>
        private void UpdateProfileName(object obj)
        {
            AbMessageBox.ShowInternal(new ChangeUserProfileNameDialog() { DataContext= new ChangeUserProfileNameDialogViewModel(_log, this)}, panelId: "UserProfileDialogPanel");
        }
    }
}
