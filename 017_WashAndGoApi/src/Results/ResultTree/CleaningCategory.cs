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
        BrowserData
    }
}
