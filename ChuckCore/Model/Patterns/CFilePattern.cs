using System.Collections.Generic;

namespace ChuckCore.Model.Patterns
{
    /// <summary>
    /// Files matching Mask in the parent folders. With OlderThanThreshold, only files not written
    /// for the given number of days. Files of a pattern with Backup are backed up before deletion.
    /// </summary>
    public class CFilePattern : CPattern
    {
        public string Mask { get; internal set; }

        public bool OlderThanThreshold { get; internal set; }

        public bool Backup { get; internal set; }

        public List<CDirectoryPattern> ParentDirectories { get; } = new List<CDirectoryPattern>();
    }
}
