/*
 * Holds three startup key paths in the local-machine hive. When both flags allow, Execute passes
 * each path in order to ScanStartup, which reads that key's value names through the default
 * registry view. Name and ShouldExecute raise property-change notifications, and ShouldExecute
 * also fires OnShouldExecuteChanged.
 */
using System.Windows;
using System.Xml.Serialization;
using AbRegistryScanner.Events;
using AbRegistryScanner.Interfaces;
using AbRegistryWrapper;
using Microsoft.Win32;

namespace AbRegistryScanner.Scanner
{
    public class StartupScanner : ScannerBase, IScanner
    {
        /// <summary>
        /// Each event starts with an empty handler, so it can be invoked without subscribers, as
        /// the constructor's ShouldExecute assignment does.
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

        private AbRegistry _registry = new AbRegistry();


        /// <summary>
        /// These paths are relative to HKEY_LOCAL_MACHINE and are read in this order.
        /// </summary>
        private string[] _startupPaths = {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnceEx"
        };

        /// <summary>
        /// ShouldExecute is assigned through the property, so its notifications are raised during
        /// construction.
        /// </summary>
        public StartupScanner()
        {
            _canExecute = true;
            ShouldExecute = true;
        }

        /// <summary>
        /// Returns false only when CanExecute is false, which the constructor never allows.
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

            foreach (string startupPath in _startupPaths)
            {
                ScanStartup(startupPath);
            }

        }

        private void ScanStartup(string startupPath)
        {
            var values = _registry.GetAllValues(RegistryHive.LocalMachine, startupPath, RegistryView.Default);
            foreach (var value in values)
            {
            }
        }

        public bool CleanUp()
        {
            if (!CanExecute) return false;
            return true;
        }

        /// <summary>
        /// Falls back to the label Startup when Name is null, empty or whitespace.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(_name)) return _name;
            return "Startup";
        }
    }
}
