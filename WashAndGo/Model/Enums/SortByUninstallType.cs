namespace WashAndGo.Model.Enums
{
    /// <summary>
    /// Sort orders of the unused-app list.
    /// </summary>
    public enum SortByUninstallType
    {
        Name,
        Size,
        Date
    }
}
