using System.Runtime.InteropServices;

namespace DriveScan
{
    /// <summary>
    /// One entry of the browser history enumerated through IEnumSTATURL.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct STATURL
    {
        /// <summary>
        /// cbSize must hold the marshalled size of this struct before it is handed to the native
        /// enumerator.
        /// </summary>
        public int cbSize;
        [MarshalAs(UnmanagedType.LPWStr)] public string pwcsUrl;
        [MarshalAs(UnmanagedType.LPWStr)] public string pwcsTitle;
        public System.Runtime.InteropServices.ComTypes.FILETIME ftLastVisited;
        public System.Runtime.InteropServices.ComTypes.FILETIME ftLastUpdated;
        public System.Runtime.InteropServices.ComTypes.FILETIME ftExpires;
        /// <summary>
        /// Holds Staturlflags bits such as STATURLFLAG_ISCACHED.
        /// </summary>
        public uint dwFlags;
    }
}
