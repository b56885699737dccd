namespace ChuckCore.Model.Datatypes
{
    /// <summary>
    /// What the search looks at right now: the category name ("German/English") and the folder or
    /// registry key.
    /// </summary>
    public class ScanStatus
    {
        public string ApplicationName { get; internal set; }

        public string AdditionalInfo { get; internal set; }
    }
}
