/*
 * Extends Analytics with live scan state and results: the source being scanned, the sources
 * finished, estimated savings, the running comparison count and size, and the duplicate groups
 * found. Every setter stores the value and raises a change notification by name without checking
 * for equality, so bindings refresh even when the value is unchanged.
 */
using FusionGlobal.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace FusionGlobal.Models
{
    public class ScanAnalytics : Analytics
    {
        private String _currentScanSource;

        /// <summary>
        /// Members marked IgnoreDataMember are left out of data-contract serialization, while
        /// ScannedSources and PossibleSavings are not excluded.
        /// </summary>
        [IgnoreDataMember]
        public String CurrentScanSource { get
            {
                return _currentScanSource;
            }
            set
            {
                _currentScanSource = value;
                InvokePropertyChanged("CurrentScanSource");
            }
        }


        /// <summary>
        /// Starts as an empty list so sources can be appended without a null check. Adding to it
        /// raises no notification; only replacing the whole list does.
        /// </summary>
        private List<string> _scannedSources = new List<string>();

        public List<string> ScannedSources { get
            {
                return _scannedSources;
            }
            set
            {
                _scannedSources = value;
                InvokePropertyChanged("ScannedSources");
            }
        }

        private long _possibleSavings = 0;
        public long PossibleSavings { get
            {
                return _possibleSavings;
            }
            set
            {
                _possibleSavings = value;
                InvokePropertyChanged("PossibleSavings");
            }
        }
        private int _currentComparisonCount = 0;
        [IgnoreDataMember]
        public int CurrentComparisonCount { get
            {
                return _currentComparisonCount;
            }
            set
            {
                _currentComparisonCount = value;
                InvokePropertyChanged("CurrentComparisonCount");
            }
        }

        private long _currentComparisonSize = 0;
        [IgnoreDataMember]
        public long CurrentComparisonSize { get
            {
                return _currentComparisonSize;
            }
            set
            {
                _currentComparisonSize = value;
                InvokePropertyChanged("CurrentComparisonSize");
            }
        }

        /// <summary>
        /// Has no initial value, so ScannedDuplicates is null until a caller assigns a collection.
        /// </summary>
        private ObservableCollection<DuplicateBlock> _scannedDuplicates;
        [IgnoreDataMember]
        public ObservableCollection<DuplicateBlock> ScannedDuplicates
        {
            get
            {
                return _scannedDuplicates;
            }
            set
            {
                _scannedDuplicates = value;
                InvokePropertyChanged("ScannedDuplicates");
            }
        }
    }
}
