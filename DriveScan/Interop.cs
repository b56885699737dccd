/*
 * Managed declarations for Windows interop: the COM enumerator over URL history records with its
 * flag enums, the shell file information struct, and a GUID-shaped struct.
 */
using System;
using System.Runtime.InteropServices;

namespace DriveScan
{
    public enum AddurlFlag : uint
    {
        ADDURL_ADDTOHISTORYANDCACHE = 0,
        ADDURL_ADDTOCACHE = 1,
    }

    /// <summary>
    /// ComImport binds this interface to an existing COM interface by its GUID; calls go by vtable
    /// slot, so the order of these methods must match the native interface.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("3C374A42-BAE4-11CF-BF7D-00AA006946EE")]
    public interface IEnumSTATURL
    {
        void Next(int celt, ref STATURL rgelt, out int pceltFetched);
        void Skip(int celt);
        void Reset();
        void Clone(out IEnumSTATURL ppenum);
        void SetFilter([MarshalAs(UnmanagedType.LPWStr)] string poszFilter, Staturlflags dwFlags);
    }

    public struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        /// <summary>
        /// ByValTStr with SizeConst 260 and 80 marshals these strings as inline fixed-length
        /// character buffers, matching the native struct layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    /// <summary>
    /// Each flag occupies its own high bit, so the flags can be combined with OR.
    /// </summary>
    public enum StaturlQueryflags : uint
    {
        STATURL_QUERYFLAG_ISCACHED = 0x00010000,
        STATURL_QUERYFLAG_NOURL = 0x00020000,
        STATURL_QUERYFLAG_NOTITLE = 0x00040000,
        STATURL_QUERYFLAG_TOPLEVEL = 0x00080000,
    }

    public enum Staturlflags : uint
    {
        /// <summary>
        /// Separate bit values, 1 and 2, so both flags can be set at once.
        /// </summary>
        STATURLFLAG_ISCACHED = 1,
        STATURLFLAG_ISTOPLEVEL = 2,
    }

    public struct UUID
    {
        public int Data1;
        public short Data2;
        public short Data3;
        public byte[] Data4;
    }
}
