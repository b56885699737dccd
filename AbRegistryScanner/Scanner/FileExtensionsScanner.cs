/*
 * Execute lists the HKCR root keys whose names start with a dot and passes each one to
 * FileExtensionsPath, which raises OnEntryFound for any finding. On a 64-bit OS in a 64-bit
 * process, the list is built and checked once in Registry32 and again in Registry64; otherwise it
 * is checked once in the Default view. The current view lives in _registryView, which every check
 * reads, so Execute sets it before each pass.
 */
#region Using Directives

using System;
using System.IO;
using System.Linq;
using AbRegistryScanner.Events;
using AbRegistryScanner.Interfaces;
using System.Windows;
using AbRegistryWrapper;
using Microsoft.Win32;

#endregion

namespace AbRegistryScanner.Scanner
{
    /// <summary>
    /// Reports extension keys under HKCR that have neither subkeys nor values, as whole keys to
    /// delete. It also reports shell\open\command defaults whose program CheckPath does not find.
    /// </summary>
    public class FileExtensionsScanner : ScannerBase, IScanner
    {
        private bool _shouldExecute;
        /// <summary>
        /// Reset to Default at the start of each Execute and switched for each pass. A direct call
        /// to FileExtensionsPath uses whatever view the last run left here.
        /// </summary>
        private RegistryView _registryView;
        private readonly bool _canExecute;
        private const string Clsid = @"CLSID";
        private const string ShellOpen = @"shell\open\command";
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

        public event EntryFoundEvent OnEntryFound = delegate { };
        public event ShouldExecuteChangedEvent OnShouldExecuteChanged = delegate { };
        public event ScanProgressEvent OnScanProgress = delegate { };

        private readonly AbRegistry _registry = new AbRegistry();

        public FileExtensionsScanner()
        {
            _canExecute = true;
            ShouldExecute = true;
        }

        public bool Init()
        {
            if (!CanExecute) return false;

            return true; //Currently no Initialization needed for this scan
        }

        public void Execute()
        {
            _registryView = RegistryView.Default;


            if ((Environment.Is64BitOperatingSystem) && (Environment.Is64BitProcess))
            {
                // Pass 0 uses Registry32 and pass 1 uses Registry64. The return after the loop
                // keeps the Default-view scan below from running a third time.
                for (var i = 0; i < 2; i++)
                {
                    _registryView = (i == 0) ? RegistryView.Registry32 : RegistryView.Registry64;

                    // An empty path lists the root of HKCR, and only names starting with a dot are
                    // kept.
                    var registryKeys = (_registry.GetAllSubKeys(RegistryHive.ClassesRoot, "", _registryView)
                        .Where(key => key.StartsWith(".")));
                    foreach (var currentKey in registryKeys)
                    {
                        FileExtensionsPath(currentKey);
                    }

                }

                return;
            }


            var allTypes = (_registry.GetAllSubKeys(RegistryHive.ClassesRoot, "", _registryView).Where(key => key.StartsWith(".")));

            foreach (var currentKey in allTypes)
            {
                FileExtensionsPath(currentKey);
            }
        }

        public bool CleanUp()
        {
            if (!CanExecute) return false;

            return true; //Currently no post  or pre Execution tasks needed
        }

        /// <summary>
        /// An extension key with no subkeys and no values is reported as a key to delete, and the
        /// check stops there. Otherwise the key's shell\open\command default is checked. The dot
        /// test is repeated because this method is public and may receive any key name.
        /// </summary>
        public void FileExtensionsPath(string currentKey)
        {
            if (currentKey.StartsWith(".") && KeyIsEmpty(currentKey))
            {
                OnEntryFound(new AbScanResultItem(RegistryHive.ClassesRoot, currentKey, "", _registryView, AbScanTypeEnum.FileExtensions, AbCleanActionEnum.CleanKey, true, ""));
                return;
            }

            // The command is read in _registryView, the view the finding reports.
            var value = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, _registryView).OpenSubKey(currentKey + @"\" + ShellOpen);

            if (value != null)
            {
                var testString = value.GetValue(@"");
                if (testString is string)
                {
                    var mpath = testString as string;
                    if (!String.IsNullOrWhiteSpace(mpath))
                    {
                        // Defaults of four characters or fewer are skipped: a.exe has five
                        // characters and is checked, while x.ex is not. A null result from
                        // CheckPath marks the command as not found.
                        if (mpath.Length > 4)
                        {
                            if (AbScannerUtils.CheckPath(mpath) == null)
                            {
                                OnEntryFound(new AbScanResultItem(RegistryHive.ClassesRoot, currentKey + @"\" + ShellOpen, mpath, _registryView, AbScanTypeEnum.FileExtensions, AbCleanActionEnum.CleanValue, true, "Default"));
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// True only when the key has neither subkeys nor values in _registryView. Any()
        /// short-circuits, so the values are listed only when there are no subkeys.
        /// </summary>
        private bool KeyIsEmpty(string currentKey)
        {
            return !_registry.GetAllSubKeys(RegistryHive.ClassesRoot, currentKey, _registryView).Any() &&
                   !_registry.GetAllValues(RegistryHive.ClassesRoot, currentKey, _registryView).Any();
        }

        public override string ToString()
        {
            return !string.IsNullOrWhiteSpace(_name) ? _name : "File Extensions";
        }
    }
}
