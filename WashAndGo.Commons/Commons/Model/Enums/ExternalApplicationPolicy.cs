namespace WashAndGo.Commons.Model.Enums
{
    /// <summary>
    /// The scheduled cleanup passes Ignore, since it shows no window.
    /// </summary>
    public enum ExternalApplicationPolicy
    {
        AskFirst,
        Ignore,
        Close
    }
}
