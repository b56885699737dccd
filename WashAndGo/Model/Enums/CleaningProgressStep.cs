namespace WashAndGo.Model.Enums
{
    /// <summary>
    /// Where the cleaning wizard stands.
    /// </summary>
    public enum CleaningProgressStep
    {
        Introduction,
        Scanning,
        ScanCancelled,
        OptionsStep,
        Cleaning,
        CleaningCancelled,
        ResultStep
    }
}
