using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Windows;
using AbRegistryScanner.Events;
using AbRegistryScanner.Interfaces;
using AbRegistryWrapper;
using Microsoft.Win32;

namespace AbRegistryScanner.Scanner
{
    /// <summary>
    /// Reports values found under a fixed list of HKCU recent-item keys, decoding each value's data
    /// as UTF-16 text.
    /// </summary>
    public class MruScanner : ScannerBase, IScanner
    {
        public event ShouldExecuteChangedEvent OnShouldExecuteChanged = delegate { };
        public event EntryFoundEvent OnEntryFound = delegate { };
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

        /// <summary>
        /// All paths are relative to HKEY_CURRENT_USER; a key missing on a given machine just gives
        /// the registry wrapper nothing to list.
        /// </summary>
        private string[] _mruPaths =
        {
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Map Network Drive MRU",
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\RecentDocs",
            @"Software\Microsoft\Internet Explorer\TypedURLs",
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU",
            @"Software\Microsoft\Search Assistant\ACMru\5603",
            @"Software\Microsoft\Search Assistant\ACMru\5001",
            @"Software\Microsoft\Search Assistant\ACMru\5647",
            @"Software\Microsoft\Windows\CurrentVersion\Applets\Wordpad\Recent File List",
            @"Software\Microsoft\Windows\CurrentVersion\Applets\Regedit\Favorites",
            @"Software\Microsoft\Windows\CurrentVersion\Applets\Regedit",
            @"Software\Microsoft\Windows\CurrentVersion\Applets\Paint\Recent File List",
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\LastVisitedMRU",
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Wallpaper\MRU",
            @"Software\Microsoft\MediaPlayer\Player\RecentFileList",
            @"Software\Microsoft\MediaPlayer\Player\RecentURLList"
        };
        private AbRegistry _registry = new AbRegistry();

        public MruScanner()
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

            foreach (var mruPath in _mruPaths)
            {
                ScanMru(mruPath);
            }
        }

        public void ScanMru(string mruPath)
        {
            var subKeys = _registry.GetAllSubKeys(RegistryHive.CurrentUser, mruPath, RegistryView.Default);

            foreach (var subKey in subKeys)
            {
                var values = _registry.GetAllValues(RegistryHive.CurrentUser, mruPath + "\\" + subKey, RegistryView.Default);
                // A subkey is reported only when at least one value name looks like an MRU entry,
                // but then every value in it is reported.
                if (values.Where(CheckIfMru).Any())
                {
                    foreach (var value in values)
                    {
                        // The subkey is opened again for each value, and a missing subkey ends the
                        // whole scan of this MRU path, not just this subkey.
                        var sk = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default)
                            .OpenSubKey(mruPath + "\\" + subKey);
                        if(sk == null) return;
                        // The cast assumes binary data; a value stored as a string or number
                        // throws here.
                        byte[] wrtByte = (byte[]) sk.GetValue(value);
                        string decryptedStr = Encoding.Unicode.GetString(wrtByte);
                        // The decoded text goes where the other scanners put the value name, and
                        // the real value name travels in the last argument.
                        OnEntryFound(new AbScanResultItem(RegistryHive.CurrentUser, mruPath + "\\" + subKey, decryptedStr,
                            RegistryView.Default, AbScanTypeEnum.Mru, AbCleanActionEnum.CleanValue, true, value));
                    }
                }
            }


        }

        private static bool IsNumeric(string value)
        {
            short val = 0;
            // Any name that parses as a 16-bit integer counts, for example "0" or "12", but
            // "40000" does not.
            return (bool)short.TryParse(value, out val);
        }

        private bool CheckIfMru(string value)
        {

            // Upper-casing makes the keyword checks below ignore case.
            string val = value.ToUpper();

            return IsNumeric(val) || val.Contains("MRU") || val.Contains("FILE") || val.Contains("HISTORY") || val.Contains("LIST") || val.Contains("URI") || val.Contains("RECENT") || val.Contains("LAST");
        }
        public bool CleanUp()
        {
            if (!CanExecute) return false;
            return true;
        }

        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(_name)) return _name;
            return "MRU";
        }
    }
}
