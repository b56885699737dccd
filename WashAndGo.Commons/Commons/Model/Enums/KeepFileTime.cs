namespace WashAndGo.Commons.Model.Enums
{
    /// <summary>
    /// Members take the default values 0 to 3, with Week first.
    /// </summary>
    public enum KeepFileTime
    {
        Week,
        TwoWeeks,
        ThreeWeeks,
        FourWeeks
    }
}
