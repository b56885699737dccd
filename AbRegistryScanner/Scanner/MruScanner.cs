/*
 * Reports recently-used lists kept under fixed key paths in the current user's hive. Execute sends
 * each path in _mruPaths, in array order, to ScanMru, which checks that key and its direct
 * subkeys, one level deep. A key qualifies when CheckIfMru accepts at least one of its value
 * names. Every value of a qualifying key is then reported through OnEntryFound, with its data
 * turned into text. Name and ShouldExecute raise property-change notifications, and ShouldExecute
 * also fires OnShouldExecuteChanged.
 */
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
    public class MruScanner : ScannerBase, IScanner
    {
        /// <summary>
        /// Each event starts with an empty handler, so invoking it needs no null check.
        /// </summary>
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
        /// These paths are relative to HKEY_CURRENT_USER and are scanned in this order.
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

        /// <summary>
        /// Sets the fields directly, so construction raises no change notifications.
        /// </summary>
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

        /// <summary>
        /// Can be called on its own for a single path; every lookup uses CurrentUser and
        /// RegistryView.Default.
        /// </summary>
        public void ScanMru(string mruPath)
        {
            // The listed key itself comes first, then each of its subkeys.
            var subKeys = _registry.GetAllSubKeys(RegistryHive.CurrentUser, mruPath, RegistryView.Default).Select(subKey => mruPath + "\\" + subKey).Prepend(mruPath);

            foreach (var subKey in subKeys)
            {
                // The list holds value names, which are read again one by one with GetValue
                // further down.
                var values = _registry.GetAllValues(RegistryHive.CurrentUser, subKey, RegistryView.Default);
                // A key is reported only when at least one value name looks like an MRU entry,
                // but then every value in it is reported.
                if (values.Where(CheckIfMru).Any())
                {
                    foreach (var value in values)
                    {
                        // The key is opened again for each value, and a missing key ends the
                        // whole scan of this MRU path, not just this key.
                        var sk = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default)
                            .OpenSubKey(subKey);
                        if(sk == null) return;
                        // Binary data is decoded as UTF-16 text; strings and numbers are shown as
                        // they are.
                        var data = sk.GetValue(value);
                        string decryptedStr = data is byte[] wrtByte ? Encoding.Unicode.GetString(wrtByte) : Convert.ToString(data);
                        // The item holds the key path, the data text and, as its last argument,
                        // the value name, with CleanValue as the action.
                        OnEntryFound(new AbScanResultItem(RegistryHive.CurrentUser, subKey, decryptedStr,
                            RegistryView.Default, AbScanTypeEnum.Mru, AbCleanActionEnum.CleanValue, true, value));
                    }
                }
            }


        }

        /// <summary>
        /// short.TryParse accepts whole numbers from -32768 to 32767, so names such as 0 or 15
        /// count, while 40000 does not.
        /// </summary>
        private static bool IsNumeric(string value)
        {
            short val = 0;
            return short.TryParse(value, out val);
        }

        /// <summary>
        /// Names are uppercased first, so the checks ignore case. For example, MRUList becomes
        /// MRULIST and matches MRU, while url1 becomes URL1 and matches none of the fragments.
        /// </summary>
        private bool CheckIfMru(string value)
        {

            string val = value.ToUpper();

            return IsNumeric(val) || val.Contains("MRU") || val.Contains("FILE") || val.Contains("HISTORY") || val.Contains("LIST") || val.Contains("URI") || val.Contains("RECENT") || val.Contains("LAST");
        }
        public bool CleanUp()
        {
            if (!CanExecute) return false;
            return true;
        }

        /// <summary>
        /// Falls back to the label MRU when Name is null, empty or whitespace.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(_name)) return _name;
            return "MRU";
        }
    }
}
