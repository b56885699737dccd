/*
 * Checks each value under HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts, read in the
 * default view. When the named font file is not found, it raises OnEntryFound with CleanValue.
 * File names are joined to the Fonts directory that the constructor derives from the system
 * folder. The scan runs only on a Win32NT platform with ShouldExecute set.
 */
#region Using Directives

using System;
using System.IO;
using AbRegistryScanner.Events;
using AbRegistryScanner.Interfaces;
using Microsoft.Win32;

#endregion

namespace AbRegistryScanner.Scanner
{
    public class FontsScanner : ScannerBase, IScanner
    {
        private const string FontRegPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts";

        /// <summary>
        /// Gets the path of the system32 directory
        /// </summary>
        private readonly string _system32Directory;

        /// <summary>
        /// Gets the path of the user programs directory
        /// </summary>
        private readonly string _userProgramsDirectory;

        /// <summary>
        /// Gets the path of the windows directory
        /// </summary>
        private readonly string _windowsDirectory;

        /// <summary>
        /// Gets the path of the fonts directory
        /// </summary>
        private readonly string _fontsDirectory;

        /// <summary>
        /// Gets the path of the programs directory
        /// </summary>
        private readonly string _programsDirectory;

        /// <summary>
        /// True only on a Win32NT platform. When false, Init and CleanUp return false and Execute
        /// does nothing.
        /// </summary>
        private readonly bool _canExecute;
        private bool _shouldExecute;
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

        public FontsScanner()
        {
            _canExecute = Environment.OSVersion.Platform == PlatformID.Win32NT;
            ShouldExecute = true;

            // C:\Windows\System32 gives C:\WINDOWS\SYSTEM32\, then C:\WINDOWS\ and
            // C:\WINDOWS\FONTS\. A system path without SYSTEM32 or WINDOWS makes Substring throw.
            _system32Directory = Environment.GetFolderPath(Environment.SpecialFolder.System).ToUpper() + Path.DirectorySeparatorChar;
            _userProgramsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Programs).ToUpper() + Path.DirectorySeparatorChar;
            _windowsDirectory = _system32Directory.Substring(0, _system32Directory.IndexOf("SYSTEM32", StringComparison.InvariantCultureIgnoreCase));
            _fontsDirectory = _windowsDirectory + "FONTS\\";
            _programsDirectory = _windowsDirectory.Substring(0, _windowsDirectory.IndexOf("WINDOWS", StringComparison.InvariantCultureIgnoreCase)) + "PROGRAM FILES\\";
        }

        public bool Init()
        {
            if (!CanExecute) return false;

            return true; //Currently no Initialization needed for this scan
        }

        public void Execute()
        {
            if (!CanExecute) return; //Doesnt make Sense to check
            if (!ShouldExecute) return;  //User doesnt want to perfom scan, so skip

            var key = Registry.LocalMachine.OpenSubKey(FontRegPath);

            if (key == null)
            {
                return;
            }

            // Each value is handled on its own. The empty catch skips any value that throws, such
            // as a non-string value failing the cast or a null one that Path.Combine rejects.
            foreach (var value in key.GetValueNames())
            {
                try
                {
                    var tmp = (string)key.GetValue(value);
                    // Path.Combine returns tmp unchanged when it is already rooted, so bare names
                    // work (arial.ttf is checked as C:\WINDOWS\FONTS\arial.ttf) and so do full
                    // paths. The finding uses key.ToString(), which is the full key name including
                    // its HKEY_LOCAL_MACHINE prefix, and the value name as the item to clean.
                    if (!File.Exists(Path.Combine(_fontsDirectory, tmp)))
                        OnEntryFound(new AbScanResultItem(RegistryHive.LocalMachine, key.ToString(), tmp, RegistryView.Default, AbScanTypeEnum.Fonts, AbCleanActionEnum.CleanValue, true, value));
                }
                catch (Exception)
                {
                }
            }
        }

        public bool CleanUp()
        {
            if (!CanExecute) return false;

            return true;  //Currently no post  or pre Execution tasks needed
        }

        public override string ToString()
        {
            return !string.IsNullOrWhiteSpace(_name) ? _name : "Fonts";
        }
    }
}
