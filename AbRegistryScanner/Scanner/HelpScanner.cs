/*
 * Checks the help file registrations under HKLM\SOFTWARE\Microsoft\Windows\Help and then under
 * HTML Help, read in the default view. It raises OnEntryFound for each registration whose file is
 * not found. Each value name is a file name and its data is the folder holding it; HelpFilesScan
 * joins the two and tests the result. Execute runs only when CanExecute and ShouldExecute are both
 * true.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using AbRegistryScanner.Events;
using System.Linq;
using System.Security.AccessControl;
using AbRegistryScanner.Interfaces;
using AbRegistryWrapper;
using Microsoft.Win32;

#endregion

namespace AbRegistryScanner.Scanner
{
    public class HelpScanner : ScannerBase, IScanner
    {

        private readonly bool _canExecute;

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

        private readonly AbRegistry _registry = new AbRegistry();

        public HelpScanner()
        {
            _canExecute = true;
            ShouldExecute = true;

            // C:\Windows\System32 yields C:\WINDOWS\SYSTEM32\, C:\WINDOWS\, C:\WINDOWS\FONTS\ and
            // C:\PROGRAM FILES\. Substring throws if SYSTEM32 or WINDOWS is absent.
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


            HelpFilesScan(@"SOFTWARE\Microsoft\Windows\Help");
            HelpFilesScan(@"SOFTWARE\Microsoft\Windows\HTML Help");

        }

        private void HelpFilesScan(string subKey)
        {

			Dictionary<string, object> helpPaths;

			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey))
			{
				
				if (key == null) return;

				// All values are copied into a dictionary keyed by value name inside the using
				// block, so the key is closed before any file is touched. A missing key ends the
				// scan of that key with no finding.
				helpPaths = key.GetValueNames().ToDictionary(name => name, key.GetValue);
			}



			foreach (var item in helpPaths)
			{
				// The data must be a string. A non-string value makes this cast throw, nothing
				// here catches it, and the whole Execute stops.
				var testPath = (string)item.Value;
				// A separator is added only when missing. Example: the name windows.hlp with data
				// C:\Windows\Help gives C:\Windows\Help\windows.hlp, and data already ending in a
				// backslash gets no second one.
				if (!testPath.EndsWith("\\")) testPath = testPath + @"\";
				testPath = testPath + item.Key;
				// Paths that IsValidFullPath rejects are skipped and never reported. A finding
				// records the joined path as its data and the value name as the item to clean.
				if (AbScannerUtils.IsValidFullPath(testPath))
				{

					if (!File.Exists(testPath))
						OnEntryFound(new AbScanResultItem(RegistryHive.LocalMachine, subKey, testPath, RegistryView.Default, AbScanTypeEnum.Help, AbCleanActionEnum.CleanValue, true, item.Key));

				}
			}
        }

        public bool CleanUp()
        {
            if (!CanExecute) return false;

            return true;  //Currently no post  or pre Execution tasks needed
        }

        /// <summary>
        /// Upper-cases the path and replaces only the first of %PROGRAMFILES%, %SYSTEM% and
        /// %WINDOWS% that it contains, tried in that order. A path holding both %SYSTEM% and
        /// %WINDOWS% keeps %WINDOWS% as text.
        /// </summary>
        private string TestSystemPaths(string path)
        {
            var resolvedPath = path.ToUpper();
            if (resolvedPath.Contains("%"))
            {
                if (resolvedPath.Contains("%PROGRAMFILES%"))
                {
                    resolvedPath = resolvedPath.Replace("%PROGRAMFILES%", _programsDirectory);
                }
                else if (resolvedPath.Contains("%SYSTEM%"))
                {
                    resolvedPath = resolvedPath.Replace("%SYSTEM%", _system32Directory);
                }
                else if (resolvedPath.Contains("%WINDOWS%"))
                {
                    resolvedPath = resolvedPath.Replace("%WINDOWS%", _windowsDirectory);
                }
            }

            return resolvedPath;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, because this event has no empty
        /// default delegate, unlike the scanner events.
        /// </summary>
        public void InvokePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return !string.IsNullOrWhiteSpace(_name) ? _name : "Help-Files";
        }
    }
}
