namespace WashAndGo.Model.Enums
{
    /// <summary>
    /// The statistics show the last cleaning or the sum of all cleanings.
    /// </summary>
    public enum StatisticMode
    {
        Last,
        AllTime
    }
}
