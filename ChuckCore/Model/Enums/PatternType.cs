namespace ChuckCore.Model.Enums
{
    /// <summary>
    /// A category either groups other categories (Windows, Browser) or stands for one
    /// application's traces.
    /// </summary>
    public enum PatternType
    {
        Category,
        Application,
    }
}
