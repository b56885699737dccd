namespace FusionGlobal.Enums
{
    /// <summary>
    /// What the scan covers: every NTFS drive, the chosen drives, or the chosen folders.
    /// </summary>
    public enum ScanLocation
    {
        RegularComputer,
        Drives,
        Folders
    }
}
