namespace WashAndGo.Model
{
    /// <summary>
    /// A text the user excludes from cleaning; only checked entries apply. Kept in the settings.
    /// </summary>
    public class CleaningException
    {
        public string Text { get; set; }

        public bool IsChecked { get; set; }
    }
}
