/*
 * Declares a scanner whose constructor sets _canExecute to false, so Init and CleanUp return false
 * and Execute returns at once without raising any event. ShouldExecute is never assigned here, so
 * it starts false and OnShouldExecuteChanged is not raised at construction.
 */
using AbRegistryScanner.Events;
using AbRegistryScanner.Interfaces;

namespace AbRegistryScanner.Scanner
{
    public class HiddenKeyScanner : ScannerBase, IScanner
    {
        private bool _shouldExecute;
        private readonly bool _canExecute;
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public bool ShouldExecute
        {
            get { return _shouldExecute; }
            set
            {
                _shouldExecute = value;
                NotifyPropertyChanged("ShouldExecute");
                OnShouldExecuteChanged();
            }
        }

        public bool CanExecute
        {
            get { return _canExecute; }
        }

        /// <summary>
        /// The empty default delegates let these events be raised without a null check.
        /// </summary>
        public event EntryFoundEvent OnEntryFound = delegate { };
        public event ShouldExecuteChangedEvent OnShouldExecuteChanged = delegate { };
        public event ScanProgressEvent OnScanProgress = delegate { };


        public HiddenKeyScanner()
        {
            _canExecute = false;
        }



        public bool Init()
        {
            if (!CanExecute) return false;

            return true; //Currently no Initialization needed for this scan
        }

        /// <summary>
        /// Both guards return before the empty body, and with _canExecute false the ShouldExecute
        /// check is never reached.
        /// </summary>
        public void Execute()
        {
            if (!CanExecute) return;
            if (!ShouldExecute) return;  //User doesnt want to perfom scan, so skip



        }

        public bool CleanUp()
        {
            if (!CanExecute) return false;

            return true;  //Currently no post  or pre Execution tasks needed
        }

        /// <summary>
        /// Falls back to Hidden Keys while Name is null or whitespace.
        /// </summary>
        public override string ToString()
        {
            return !string.IsNullOrWhiteSpace(_name) ? _name : "Hidden Keys";
        }
    }
}
