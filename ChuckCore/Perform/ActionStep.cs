namespace ChuckCore.Perform
{
    /// <summary>
    /// The steps of a search. Done is always raised last, also after a cancel or an error.
    /// </summary>
    public enum ActionStep
    {
        SearchFileSystem,
        SearchRegistry,
        Done,
    }
}
