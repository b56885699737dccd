// Stand-in for the maker's AbAutostartManager library (not in this tree): when a task starts.
namespace AbAutostartManager.Enum
{
    public enum StartTrigger
    {
        Logon,
        Daily
    }
}
