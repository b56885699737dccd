using FusionGlobal.Enums;
using System.Collections.Generic;

namespace FusionGlobal.Filter
{
    /// <summary>
    /// A file type filter of the scan: the extensions it keeps.
    /// </summary>
    public class FileFilter
    {
        public List<string> FileExtensions { get; set; } = new List<string>();
        public FilterType FilterType { get; set; }
    }
}
