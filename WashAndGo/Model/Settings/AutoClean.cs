namespace WashAndGo.Model.Settings
{
    /// <summary>
    /// When the program cleans on its own. Stored as a number, so the order of the names must stay.
    /// </summary>
    public enum AutoClean
    {
        None,
        OnStartup,
        OnIdle,
        DailySchedule,
        WeeklySchedule
    }
}
