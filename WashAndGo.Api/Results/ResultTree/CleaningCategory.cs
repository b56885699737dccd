using RegCleaner;

namespace WashAndGo.Api.Results.ResultTree
{
    /// <summary>
    /// None is the first member, so it is the value 0 and the default for an unassigned category.
    /// </summary>
    public enum CleaningCategory
    {
        None,
        Temp,
        Downloads,
        Recycle,
        Logs,
        Other,
        Registry,
        Cache,
        WinUpdate,
        OfficeMeta,
        RepairRegistry,
        BrowserData,
        // Names the program's category views use: three the scan's grouping does not produce, and
        // the scan's categories under their other names.
        DirectX,
        Windows,
        Thumbnails,
        Download = Downloads,
        Browser = BrowserData,
        TemporaryFiles = Temp,
        RecycleBin = Recycle,
        LogFiles = Logs
    }
}
