/*
 * Names nine categories; values follow declaration order, so Temp is 0 and WinUpdate 8.
 */
namespace WashAndGo.Api.Results.ResultTree
{
    public enum FileCategory
    {
        Temp,
        Downloads,
        Recycle,
        Logs,
        Other,
        Registry,
        Cache,
        None,
        WinUpdate,
    }
}
