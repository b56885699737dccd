using System.Windows;
using System.Windows.Forms;

namespace WashAndGo.View.Controls
{
    /// <summary>
    /// Lets the user choose a folder, starting at DirectoryPath.
    /// </summary>
    public class OpenFolderDialog
    {
        public string DirectoryPath { get; set; }

        public bool? ShowDialog()
        {
            return ShowDialog(null);
        }

        public bool? ShowDialog(Window owner)
        {
            // The WinForms dialog is disposed when the using block ends, on both return paths.
            using (var dialog = new FolderBrowserDialog { SelectedPath = DirectoryPath, ShowNewFolderButton = true })
            {
                // Cancel or closing the dialog returns false and leaves DirectoryPath unchanged;
                // null is never returned.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                DirectoryPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
