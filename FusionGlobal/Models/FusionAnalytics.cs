/*
 * Extends Analytics with the outcome of a replacement run: bytes saved, a replacement count,
 * replaced and skipped file lists and a linked ScanAnalytics. Each setter stores the value and
 * raises a change notification under the property's name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FusionGlobal.Models
{
    public class FusionAnalytics : Analytics
    {
        private long _actualSavings = 0;
        private long _replacements = 0;

        /// <summary>
        /// Both collections start empty rather than null, so callers can add entries without
        /// creating them first.
        /// </summary>
        private List<string> _skippedFiles = new List<string>();
        private Dictionary<string, List<string>> _replacedFiles = new Dictionary<string, List<string>>();
        private ScanAnalytics _scanAnalytics;

        public long ActualSavings
        {
            get
            {
                return _actualSavings;
            }
            set
            {
                _actualSavings = value;
                InvokePropertyChanged("ActualSavings");
            }
        }

        [IgnoreDataMember]
        public long NotAppliedReplacements => TotalDuplicates - Replacements;

        public long Replacements
        {
            get
            {
                return _replacements;
            }
            set
            {
                _replacements = value;
                InvokePropertyChanged("Replacements");
            }
        }

        /// <summary>
        /// The two file collections carry IgnoreDataMember, so data-contract serialization leaves
        /// them out, while the counters and ScanAnalytics are not excluded.
        /// </summary>
        [IgnoreDataMember]
        public Dictionary<string, List<string>> ReplacedFiles
        {
            get
            {
                return _replacedFiles;
            }
            set
            {
                _replacedFiles = value;
                InvokePropertyChanged("ReplacedFiles");
            }
        }

        [IgnoreDataMember]
        public List<string> SkippedFiles
        {
            get
            {
                return _skippedFiles;
            }
            set
            {
                _skippedFiles = value;
                InvokePropertyChanged("SkippedFiles");
            }
        }

        public ScanAnalytics ScanAnalytics
        {
            get
            {
                return _scanAnalytics;
            }
            set
            {
                _scanAnalytics = value;
                InvokePropertyChanged("ScanAnalytics");
            }
        }


    }
}
