namespace WashAndGo.Model.Enums
{
    /// <summary>
    /// Steps of the unused-app scan: the introduction, reading the uninstall records, matching
    /// them to the prefetch records, done.
    /// </summary>
    public enum UninstallingProgressStep
    {
        Introducing,
        Scanning,
        Detecting,
        DetectingFinished
    }
}
