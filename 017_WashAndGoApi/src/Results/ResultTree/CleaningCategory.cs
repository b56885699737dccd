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
        // Names the program's category views use; the scan's grouping does not produce them.
        Download,
        DirectX,
        Windows,
        Browser,
        TemporaryFiles,
        RecycleBin,
        Thumbnails,
        LogFiles
    }
}
