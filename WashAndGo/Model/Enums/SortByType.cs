namespace WashAndGo.Model.Enums
{
    /// <summary>
    /// Sort orders of the duplicate finder's results. Each name is part of its translation key
    /// "WashAndGo.FindDuplicates.SortBy.&lt;name&gt;".
    /// </summary>
    public enum SortByType
    {
        Size,
        Name,
        Date
    }
}
