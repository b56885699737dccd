namespace WashAndGo.Model.Enums
{
    /// <summary>
    /// The file type of the cleaning report. Each name is part of its translation key
    /// "WashAndGo.Settings.Backup.ReportFileType.&lt;name&gt;".
    /// </summary>
    public enum ReportFileType
    {
        Pdf,
        Text
    }
}
