namespace WashAndGo.Model.Enums
{
    /// <summary>
    /// Where the cleaning wizard stands.
    /// </summary>
    public enum CleaningProgressStep
    {
        Scanning,
        ScanCancelled,
        OptionsStep,
        CleaningCancelled,
        ResultStep
    }
}
