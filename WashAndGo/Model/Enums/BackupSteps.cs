namespace WashAndGo.Model.Enums
{
    /// <summary>
    /// The backup's part of a cleaning run.
    /// </summary>
    public enum BackupSteps
    {
        BackupCreating
    }
}
