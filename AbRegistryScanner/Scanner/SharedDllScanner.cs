/*
 * Reports SharedDLLs entries in the local-machine hive whose paths name files that no longer
 * exist. Execute checks both flags and passes the fixed SharedDLLs key to SharedDllScan.
 * SharedDllScan tests each value name with AbScannerUtils.IsValidFullPath and File.Exists. The
 * constructor derives uppercase directory strings from the system folder path. Name and
 * ShouldExecute raise property-change notifications, and ShouldExecute also fires
 * OnShouldExecuteChanged.
 */
using System;
using System.Linq;
using System.Security.AccessControl;
using System.Windows;
using System.IO;
using System.Xml.Serialization;
using AbRegistryScanner.Events;
using AbRegistryScanner.Interfaces;
using AbRegistryWrapper;
using Microsoft.Win32;

namespace AbRegistryScanner.Scanner
{
    public class SharedDllScanner : ScannerBase, IScanner
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these empty handlers let the
        /// constructor's ShouldExecute assignment fire OnShouldExecuteChanged with no subscribers.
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
        private readonly String _system32Directory;
        private readonly String _userProgramsDirectory;
        private readonly String _windowsDirectory;
        private readonly String _fontsDirectory;
        private readonly String _programsDirectory;
        private bool _shouldExecute;
        private string _name;
        private readonly AbRegistry _registry = new AbRegistry();

        /// <summary>
        /// ShouldExecute is assigned through the property, not the field, so its notifications are
        /// raised during construction.
        /// </summary>
        public SharedDllScanner()
        {
            _canExecute = true;
            ShouldExecute = true;

            // Both strings are uppercased and end in a separator. For example, a System folder of
            // C:\Windows\System32 gives C:\WINDOWS\SYSTEM32\.
            _system32Directory = Environment.GetFolderPath(Environment.SpecialFolder.System).ToUpper() + System.IO.Path.DirectorySeparatorChar;
            _userProgramsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Programs).ToUpper() + System.IO.Path.DirectorySeparatorChar;
            // Cuts the system path just before SYSTEM32, found case-insensitively, so
            // C:\WINDOWS\SYSTEM32\ gives C:\WINDOWS\.
            _windowsDirectory = _system32Directory.Substring(0, _system32Directory.IndexOf(@"SYSTEM32", StringComparison.InvariantCultureIgnoreCase));

            // Continuing the example, this gives C:\WINDOWS\FONTS\.
            _fontsDirectory = _windowsDirectory + @"FONTS\";
            // Keeps the text before WINDOWS and appends PROGRAM FILES\, so C:\WINDOWS\ gives
            // C:\PROGRAM FILES\.
            _programsDirectory = _windowsDirectory.Substring(0, _windowsDirectory.IndexOf(@"WINDOWS", StringComparison.InvariantCultureIgnoreCase)) + @"PROGRAM FILES\";
        }

        public bool Init()
        {
            if (!CanExecute) return false;
            return true;
        }

        public void Execute()
        {
            if (!CanExecute) return;
            if (!ShouldExecute) return;
            SharedDllScan(@"SOFTWARE\Microsoft\Windows\CurrentVersion\SharedDLLs");

        }

        private void SharedDllScan(string subKey)
        {
            // SharedDLLs paths are read as value names under LocalMachine.
            foreach(var dll in _registry.GetAllValues(RegistryHive.LocalMachine, subKey, RegistryView.Default))
            {
                // A value name is reported only when it is a valid full path and no file exists
                // there.
                if (AbScannerUtils.IsValidFullPath(dll) && !File.Exists(dll))
                {
                   // The path is passed both as the item's third argument and as its value name,
                   // with CleanValue as the action.
                   OnEntryFound(new AbScanResultItem(RegistryHive.LocalMachine, subKey, dll, RegistryView.Default, AbScanTypeEnum.SharedDll, AbCleanActionEnum.CleanValue, true, dll));
                }
            }
        }

        private string TestSystemPaths(string path)
        {
            string fPath = path.ToUpper();
            if (fPath.Contains("%"))
            {
                if (fPath.Contains("%PROGRAMFILES%"))
                {
                    fPath = fPath.Replace("%PROGRAMFILES%", _programsDirectory);
                }
                else if (fPath.Contains("%SYSTEM%"))
                {
                    fPath = fPath.Replace("%SYSTEM%", _system32Directory);
                }
                else if (fPath.Contains("%WINDOWS%"))
                {
                    fPath = fPath.Replace("%WINDOWS%", _windowsDirectory);
                }
            }

            return fPath;
        }

        public bool CleanUp()
        {
            if (!CanExecute) return false;
            return true;
        }

        /// <summary>
        /// Falls back to the label Shared DLL when Name is null, empty or whitespace.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(_name)) return _name;
            return "Shared DLL";
        }
    }
}
