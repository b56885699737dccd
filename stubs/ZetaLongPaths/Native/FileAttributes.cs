// Stand-in for the ZetaLongPaths library (not served here): the Windows file attribute flags the program reads.
using System;

namespace ZetaLongPaths.Native
{
    [Flags]
    public enum FileAttributes
    {
        Hidden = 0x2,
        System = 0x4,
        ReparsePoint = 0x400
    }
}
