/*
 * Reports programs listed under the local-machine Uninstall key whose UninstallString points at a
 * file that no longer exists. Execute checks both flags, sets the shared _registryView field, and
 * calls UninstallSoftware once per view. In a 64-bit process on a 64-bit system it scans the
 * 32-bit view and then the 64-bit view; otherwise it scans the default view only.
 * UninstallSoftware reads the view from that field, so the field must be set before the call. Name
 * and ShouldExecute raise property-change notifications, and ShouldExecute also fires
 * OnShouldExecuteChanged.
 */
using System;
using System.Security.AccessControl;
using System.Windows;
using System.Xml.Serialization;
using AbRegistryScanner.Events;
using AbRegistryScanner.Interfaces;
using AbRegistryWrapper;
using Microsoft.Win32;

namespace AbRegistryScanner.Scanner
{
    public class SoftwarePathScanner : ScannerBase, IScanner
    {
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

        private string _uninstallRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private readonly AbRegistry _registry = new AbRegistry();
        /// <summary>
        /// Read by UninstallSoftware; until Execute assigns it, it holds the enum's zero value,
        /// RegistryView.Default.
        /// </summary>
        private RegistryView _registryView;

        /// <summary>
        /// ShouldExecute is assigned through the property, so its notifications are raised during
        /// construction.
        /// </summary>
        public SoftwarePathScanner()
        {
            _canExecute = true;
            ShouldExecute = true;
        }

        public bool Init()
        {
            if (!CanExecute) return false;
            return true;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public void Execute()
        {
            if (!CanExecute) return;
            if (!ShouldExecute) return;

            _registryView = RegistryView.Default;
            if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess)
            {
                for (int i = 0; i < 2; i++)
                {
                    _registryView = i == 0 ? RegistryView.Registry32 : RegistryView.Registry64;
                    UninstallSoftware();
                }
            }
            else
                UninstallSoftware();
        }

        public void UninstallSoftware()
        {
            var uninstallSubKeys = _registry.GetAllSubKeys(RegistryHive.LocalMachine,_uninstallRegPath,_registryView);
            if(uninstallSubKeys == null) return;
            foreach (var uninstallSubKey in uninstallSubKeys)
            {
                // Names containing kb or service pack in any case are skipped, so KB2468871 is
                // passed over, as is any other name with those letters.
                if (string.IsNullOrEmpty(uninstallSubKey) || uninstallSubKey.ToLower().Contains(@"kb") ||
                    uninstallSubKey.ToLower().Contains("service pack")) continue;
                var uninstallBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, _registryView);
                if(uninstallBaseKey == null) continue;
                // The key is opened with read-only rights, since only UninstallString is read from
                // it.
                var uninstaller = uninstallBaseKey.OpenSubKey(_uninstallRegPath + @"\" + uninstallSubKey, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
               if(uninstaller == null) continue;

                    // The entry is dropped unless UninstallString is a non-blank string that
                    // IsValidFullPath accepts and for which CheckPath returns non-null.
                    if (!(uninstaller.GetValue("UninstallString", null) is string unInstPath) || string.IsNullOrWhiteSpace(unInstPath) || !AbScannerUtils.IsValidFullPath(unInstPath) || AbScannerUtils.CheckPath(unInstPath) == null)
                        continue;

                    // Only the first element of CheckPath's result is tested for existence.
                    if (!System.IO.File.Exists(AbScannerUtils.CheckPath(unInstPath)?[0]))
                    {
                        // The key is passed as uninstaller.ToString(), which is its full name
                        // including the hive, unlike the relative paths the other scanners report.
                        OnEntryFound(new AbScanResultItem(RegistryHive.LocalMachine, uninstaller.ToString(), unInstPath, _registryView, AbScanTypeEnum.Software, AbCleanActionEnum.CleanValue, true, "UninstallString"));
                    }
                }
            } 
        public bool CleanUp()
        {
            if (!CanExecute) return false;
            return true;
        }

        /// <summary>
        /// Falls back to the label Software Paths when Name is null, empty or whitespace.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(_name)) return _name;
            return "Software Paths";
        }
    }
}
