/*
 * Code-behind for the user profile dialog. While the dialog is loaded, it adds its own panel to
 * the message box's shared list of custom panels.
 */
using System.Windows;
using System.Windows.Controls;
using AbGui.Controls.Dialogs.AbMessageBox;

namespace WashAndGo.View.Dialogs
{
    public partial class UserProfileDialog
    {
        public UserProfileDialog()
        {
            InitializeComponent();
            // Adding the panel on Loaded and removing it on Unloaded keeps the panel in the shared
            // list only while the dialog is on screen. UserProfileDialogViewModel refers to this
            // panel by the id "UserProfileDialogPanel" when it opens a nested dialog.
            Loaded += (sender, e) => AbMessageBox.CustomAddedMessageBoxPanels.Add(UserProfileDialogPanel);
            Unloaded += (sender, e) => AbMessageBox.CustomAddedMessageBoxPanels.Remove(UserProfileDialogPanel);
        }
    }
}
