// Stand-in for the maker's RegCleaner library: the kinds of registry problems a scan looks for.
using System;

namespace RegCleaner.Enums
{
    /// <summary>
    /// SoftwareIssue and ActiveX together are the Intensive set (0x40000020).
    /// </summary>
    [Flags]
    public enum RegScannerTypes
    {
        None = 0,
        RegistryLeftovers = 0x1,
        SoftwareIssue = 0x20,
        ActiveX = 0x40000000
    }
}
