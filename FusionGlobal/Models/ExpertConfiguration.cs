/*
 * Holds the user's scan settings as plain properties: hidden-file, safe-scan and media-only
 * switches, a size threshold, comparison algorithm, blacklist, reversion type, file filters and
 * remembered expanders. It has no logic of its own.
 */
using FusionGlobal.Enums;
using FusionGlobal.Filter;
using System.Collections.Generic;

namespace FusionGlobal.Models
{
    public class ExpertConfiguration
    {
        public List<ExpertSettingsExpander> LastOpenedExpanders { get; set; }
        public bool IncludeHiddenFiles { get; set; }
        public bool SafeScan { get; set; }
        public bool OnlyMediaFiles { get; set; }
        public int MinSizeThreshold { get; set; }
        public ComparisonAlgorithm Algorithm { get; set; }
        public List<string> Blacklist { get; set; }
        public ReversionType ReversionType { get; set; }
        public List<FileFilter> Filters { get; set; }        
    }
}
