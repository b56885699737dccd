namespace DriveScan
{
    /// <summary>
    /// One row of a file index store: a directory (Path) or a file (Path and Filename).
    /// </summary>
    public struct Info
    {
        public EntryType EntryType { get; set; }
        public string Path { get; set; }
        public string Filename { get; set; }
    }
}
