namespace WashAndGo.Commons.Model.Enums
{
    /// <summary>
    /// Browser is the only mode defined, so it is also the default value.
    /// </summary>
    public enum CloseApplicationMode
    {
        Browser
    }
}
