using AbLogHelper;
using WashAndGo.Api;
using WashAndGo.Services;

namespace WashAndGo.Dialog
{
    /// <summary>
    /// Restores the backup of one cleaning through the program's restore dialog.
    /// </summary>
    public class BackupRestore
    {
        private readonly CleanProtocol _protocol;

        public BackupRestore(CleanProtocol protocol)
        {
            _protocol = protocol;
        }

        public void ShowDialog()
        {
            RestoreService.PerformRestore(_protocol, AbLogInstance.Instance);
        }
    }
}
