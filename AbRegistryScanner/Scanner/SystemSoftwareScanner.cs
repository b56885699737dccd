/*
 * Implements the scanner contract with the shared Name and ShouldExecute handling; Execute returns
 * after checking CanExecute and ShouldExecute and raises no events.
 */
using System.Xml.Serialization;
using AbRegistryScanner.Events;
using AbRegistryScanner.Interfaces;
using AbRegistryWrapper;

namespace AbRegistryScanner.Scanner
{
    public class SystemSoftwareScanner : ScannerBase, IScanner
    {
        /// <summary>
        /// Empty default handlers let the constructor's ShouldExecute assignment fire
        /// OnShouldExecuteChanged without subscribers.
        /// </summary>
        public event EntryFoundEvent OnEntryFound = delegate { };
        public event ShouldExecuteChangedEvent OnShouldExecuteChanged = delegate { };
        public event ScanProgressEvent OnScanProgress = delegate { };

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Setting this property notifies ShouldExecute first, then fires OnShouldExecuteChanged.
        /// </summary>
        public bool ShouldExecute
        {
            get => _shouldExecute;
            set
            {
                _shouldExecute = value;
                NotifyPropertyChanged("ShouldExecute");
                OnShouldExecuteChanged();
            }
        }

        public bool CanExecute => _canExecute;
        private readonly bool _canExecute;
        private bool _shouldExecute;
        private string _name;
        public SystemSoftwareScanner()
        {
            _canExecute = true;
            ShouldExecute = true;
        }

        /// <summary>
        /// CanExecute is readonly and set true in the constructor, so Init and CleanUp return true.
        /// </summary>
        public bool Init()
        {
            if (!CanExecute) return false;
            return true;
        }

        public void Execute()
        {
            if (!CanExecute) return;
            if (!ShouldExecute) return;
        }

        public bool CleanUp()
        {
            if (!CanExecute) return false;
            return true;
        }

        /// <summary>
        /// Falls back to the label System Software when Name is null, empty or whitespace.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(_name)) return _name;
            return "System Software";
        }
    }
}
