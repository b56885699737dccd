/*
 * Looks for UserAssist entries in the current user's hive that point at files no longer on disk.
 * Execute checks both flags, then walks every subkey of the UserAssist key and reads the values of
 * each subkey named Count. It passes each value name through AbScannerUtils.Rot13 and reports it
 * through OnEntryFound when the result is a valid full path to a missing file. Name and
 * ShouldExecute raise property-change notifications, and ShouldExecute also fires
 * OnShouldExecuteChanged.
 */
using System.Security.AccessControl;
using System.Windows;
using System.Xml.Serialization;
using AbRegistryScanner.Events;
using AbRegistryScanner.Interfaces;
using AbRegistryWrapper;
using Microsoft.Win32;

namespace AbRegistryScanner.Scanner
{
    public class HistoryStartScanner : ScannerBase, IScanner
    {
        /// <summary>
        /// Each event starts with an empty handler, so it can be invoked even when nobody has
        /// subscribed.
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
        /// Sets the fields directly, so constructing the scanner raises no property-change or
        /// ShouldExecute notification.
        /// </summary>
        public HistoryStartScanner()
        {
            _shouldExecute = true;
            _canExecute = true;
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
            RunHistoryScan();
        }

        private void RunHistoryScan()
        {
            var userAssist = _registry.GetAllSubKeys(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist",
               RegistryView.Default);

            userAssist.ForEach(folder =>
            {
                var subKeys = _registry.GetAllSubKeys(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\" + folder, RegistryView.Default);
                subKeys.ForEach(key =>
                {
                    // Only a subkey named exactly Count, compared case-sensitively, has its values
                    // checked; every other subkey is ignored.
                    if (key == "Count")
                    {
                        var values = _registry.GetAllValues(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\" + folder + "\\" + key, RegistryView.Default);

                        values.ForEach(value =>
                        {
                            var decrypted = AbScannerUtils.Rot13(value);
                            // The reported item carries the stored value name, not the decoded
                            // text, with CleanValue as the action and an empty last argument.
                            if(AbScannerUtils.IsValidFullPath(decrypted) && !System.IO.File.Exists(decrypted)) { OnEntryFound(new AbScanResultItem(RegistryHive.CurrentUser,@"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\" + folder + "\\" + key, value, RegistryView.Default,AbScanTypeEnum.HistoryStart,AbCleanActionEnum.CleanValue,true, "")); }
                        });

                    }
                });


            });
        }
        public bool CleanUp()
        {
            if (!CanExecute) return false;
            return true;
        }

        /// <summary>
        /// Falls back to the label Startup History when Name is null, empty or whitespace.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(_name)) return _name;
            return "Startup History";
        }
    }
}
