/*
 * Tags each result with the scanner category that found it, numbered from zero in listed order.
 */
namespace AbRegistryScanner
{
    public enum AbScanTypeEnum : uint
    {
        Classes,
        FileExtensions,
        Fonts,
        Help,
        HiddenKey,
        HistoryStart,
        Mru,
        SharedDll,
        Software,
        Startup,
        SystemSoftware,
        UninstallEntries
    }
}
