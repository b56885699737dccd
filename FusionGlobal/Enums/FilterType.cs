namespace FusionGlobal.Enums
{
    /// <summary>
    /// Kind of a file type filter; None with no extensions stands for all file types.
    /// </summary>
    public enum FilterType
    {
        None
    }
}
