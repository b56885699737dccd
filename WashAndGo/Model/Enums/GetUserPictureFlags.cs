using System;

namespace WashAndGo.Model.Enums
{
    // source https://stackoverflow.com/questions/11491726/get-current-users-picture
    [Flags]
    internal enum GetUserPictureFlags : uint
    {
        /// <summary>
        /// The uint base type matches the flags value passed to the shell call.
        /// </summary>
        Directory = 0x00000001,                 // Registry & Module paths are directory paths.
        DefaultDirectory = 0x00000002,
        CreatePicturesDir = 0x80000000,   // create folder if doesn't exist, only creates for special folder
    }

    /// <summary>
    /// Each value is also a key in ProfileHelper's user-name cache.
    /// </summary>
    public enum UserNameSource : int
    {
        WindowsIdentity = 0,
        Environment = 1,
        ThreadCurrentPrincipal = 2,
        UserHelperLoggedInUsername = 3,
        UserHelperUserName = 4,
        DSUserPrincipalDisplayName = 5,
        DSUserPrincipalName = 6,
    }

    /// <summary>
    /// Selects the lookup branch in ProfileHelper.GetProfilePathForPathSource.
    /// </summary>
    public enum PathSource : int
    {
        GetUserPicture = 0,
        GetUserTile = 1,
        Registry = 2,
    }
}
