using AbCommons.ViewModels;

namespace FusionGlobal.Models
{
    /// <summary>
    /// Counters shared by ScanAnalytics and FusionAnalytics.
    /// </summary>
    public class Analytics : BaseViewModel
    {
        /// <summary>
        /// A long, so totals above int.MaxValue still fit.
        /// </summary>
        private long _totalDuplicates = 0;
        public long TotalDuplicates
        {
            get
            {
                return _totalDuplicates;
            }
            set
            {
                _totalDuplicates = value;
                // The notification is raised on every set, even when the value is unchanged.
                InvokePropertyChanged("TotalDuplicates");
            }
        }

        private bool _processCanceled;
        public bool ProcessCanceled
        {
            get
            {
                return _processCanceled;
            }
            set
            {
                _processCanceled = value;
                InvokePropertyChanged("ProcessCanceled");
            }
        }
    }
}
