using System;
using System.Security.Cryptography;
using System.Text;

namespace WashAndGo.Helper
{
    /// <summary>
    /// Keeps a secret, such as the backup password, unreadable in the settings. Windows' data
    /// protection ties the encryption to the user account, and the same user gets the text back
    /// with DecryptString (the cleaning hands the plain password to the backup).
    /// </summary>
    public static class StringEncryptionHelper
    {
        /// <summary>
        /// Base64 text of the protected UTF-8 bytes; null stays null.
        /// </summary>
        public static string EncryptString(string plainText)
        {
            if (plainText == null)
            {
                return null;
            }
            var protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(protectedBytes);
        }

        public static string DecryptString(string encryptedText)
        {
            if (encryptedText == null)
            {
                return null;
            }
            var plainBytes = ProtectedData.Unprotect(Convert.FromBase64String(encryptedText), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(plainBytes);
        }
    }
}
