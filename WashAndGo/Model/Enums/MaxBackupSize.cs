namespace WashAndGo.Model.Enums
{
    /// <summary>
    /// The largest backup the user allows. Each name is part of its translation key
    /// "WashAndGo.Settings.Backup.MaxBackupSize.&lt;name&gt;".
    /// </summary>
    public enum MaxBackupSize
    {
        OneGB,
        TwoGB,
        FiveGB,
        TenGB,
        Unlimited
    }
}
