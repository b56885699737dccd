namespace WashAndGo.Commons.Model.Enums
{
    /// <summary>
    /// Written to the settings JSON as its number, with None as 0 and the default, so new members
    /// belong at the end.
    /// </summary>
    public enum ScheduleIntervalType
    {
        None,
        Daily,
        Weekly,
        Monthly,
        Startup,
        Single
    }
}
