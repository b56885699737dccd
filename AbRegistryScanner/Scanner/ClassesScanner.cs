/*
 * Looks for COM registrations that point at something missing and raises OnEntryFound for each one
 * found. Execute lists HKLM\SOFTWARE\Classes\CLSID, then HKCR\Interface, then HKCR\TypeLib. It
 * does this once in Registry32 and once in Registry64 when both the OS and the process are 64-bit,
 * and otherwise once in the default view. Each CLSID gets three checks: its InProcServer32 default
 * must name a file that can be found, and its TypeLib and AppID defaults must name keys that exist
 * under HKCR. The helpers take only a key path and read the view from _currentView, so Execute
 * must set that field before calling them.
 */
#region Using Directives

using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using AbRegistryScanner.Events;
using AbRegistryScanner.Interfaces;
using AbRegistryWrapper;
using Microsoft.Win32;

#endregion

namespace AbRegistryScanner.Scanner
{
    public class ClassesScanner : ScannerBase, IScanner
    {

        /// <summary>
        /// Shared by Execute and all helpers. It starts as Default, and after a 64-bit run it is
        /// left at Registry64 from the last pass.
        /// </summary>
        private RegistryView _currentView = RegistryView.Default;


        /// <summary>
        /// Execute builds each per-CLSID path from a literal copy of this prefix plus a backslash,
        /// so the two texts must stay equal.
        /// </summary>
        private const string Clsid = @"SOFTWARE\Classes\CLSID";
        private const string InProcServer32 = @"InProcServer32";
        /// <summary>
        /// TypeLib and Interface also name HKCR root keys that Execute lists. InterfacePaths
        /// matches TypeLib against a subkey name.
        /// </summary>
        private const string TypeLib = @"TypeLib";
        private const string AppId = @"AppID";
        private const string Interface = @"Interface";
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
        /// <summary>
        /// ToString falls back to CLSID while this is null or whitespace.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }


        /// <summary>
        /// Every assignment raises the property notification and then OnShouldExecuteChanged, even
        /// when the value does not change. Execute does nothing while this is false.
        /// </summary>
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

        /// <summary>
        /// Because of the empty delegate initializers, the events can be raised without a null
        /// check. Field initializers run before the constructor body, so the OnShouldExecuteChanged
        /// raised by the constructor's ShouldExecute assignment already has a target.
        /// </summary>
        public event EntryFoundEvent OnEntryFound = delegate { };
        public event ShouldExecuteChangedEvent OnShouldExecuteChanged = delegate { };
        public event ScanProgressEvent OnScanProgress = delegate { };

        private readonly AbRegistry _registry = new AbRegistry();

        public ClassesScanner()
        {
            _canExecute = true;
            ShouldExecute = true;

            // Directories are upper-cased and end in a separator. Example: a system folder of
            // C:\Windows\System32 gives C:\WINDOWS\SYSTEM32\. The text before SYSTEM32 is
            // C:\WINDOWS\, which gives C:\WINDOWS\FONTS\. The text before WINDOWS is C:\, which
            // gives C:\PROGRAM FILES\.
            _system32Directory = Environment.GetFolderPath(Environment.SpecialFolder.System).ToUpper() + Path.DirectorySeparatorChar;
            _userProgramsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Programs).ToUpper() + Path.DirectorySeparatorChar;
            // If SYSTEM32 is absent here, or WINDOWS is absent in the programs-directory line
            // below, IndexOf returns -1, Substring throws and construction fails.
            _windowsDirectory = _system32Directory.Substring(0, _system32Directory.IndexOf("SYSTEM32", StringComparison.InvariantCultureIgnoreCase));
            _fontsDirectory = _windowsDirectory + "FONTS\\";
            _programsDirectory = _windowsDirectory.Substring(0, _windowsDirectory.IndexOf("WINDOWS", StringComparison.InvariantCultureIgnoreCase)) + "PROGRAM FILES\\";
            _currentView = RegistryView.Default;
        }


        public bool Init()
        {
            if (!CanExecute) return false;

            return true; //Currently no Initialization needed for this scan
        }

        public bool CleanUp()
        {
            if (!CanExecute) return false;

            return true;  //Currently no post  or pre Execution tasks needed
        }

        /// <summary>
        /// Runs only when CanExecute and ShouldExecute are both true. Every finding goes out
        /// through OnEntryFound, not through a return value.
        /// </summary>
        public void Execute()
        {
            if (!CanExecute) return; //Doesnt make Sense to check
            if (!ShouldExecute) return;  //User doesnt want to perfom scan, so skip

            // Only a 64-bit process on a 64-bit OS walks both views. A 32-bit process takes the
            // else branch and scans the Default view alone, which for that process is the 32-bit
            // view.
            if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess)
            {
                var registryviews = new[] { RegistryView.Registry32, RegistryView.Registry64 };

                for (int i = 0; i <= registryviews.Length - 1; i++)
                {
                    switch (i)
                    {
                        case 0:
                            _currentView = RegistryView.Registry32;
                            break;
                        case 1:
                            _currentView = RegistryView.Registry64;
                            break;
                    }

                    // CLSIDs come from HKLM in the current view, while the Interface and TypeLib
                    // lists below come from HKCR.
                    var clsidSubKeys = _registry.GetAllSubKeys(RegistryHive.LocalMachine, Clsid, _currentView);

                    foreach (var currentKey in clsidSubKeys)
                    {
                        var currentClsidPath = @"SOFTWARE\Classes\CLSID\" + currentKey;

                        // The three checks are independent and each reopens keys in _currentView,
                        // so one CLSID can produce up to three findings.
                        InProcServer32ServerPath(currentClsidPath);
                        TypeLibPaths(currentClsidPath);
                        AppIdPaths(currentClsidPath);
                    }

                    var interfaceSubKeys = _registry.GetAllSubKeys(RegistryHive.ClassesRoot, Interface, _currentView);

                    foreach (var currentKey in interfaceSubKeys)
                    {
                        // Passed as a hive-relative path, Interface\ followed by the subkey name,
                        // which InterfacePaths reopens under HKCR.
                        var currentInterfacPath = @"Interface\" + currentKey;
                        InterfacePaths(currentInterfacPath);
                    }

                    var typeSubKeys = _registry.GetAllSubKeys(RegistryHive.ClassesRoot, TypeLib, _currentView);

                    foreach (var currentKey in typeSubKeys)
                    {
                        var currentTypePath = @"TypeLib\" + currentKey;
                        TypePaths(currentTypePath);
                    }
                }
            }
            else
            {

                // Same three passes in the same order, using _currentView as the constructor left
                // it, which is Default.
                var clsidSubKeys = _registry.GetAllSubKeys(RegistryHive.LocalMachine, Clsid, _currentView);

                foreach (var currentKey in clsidSubKeys)
                {
                    var currentClsidPath = @"SOFTWARE\Classes\CLSID\" + currentKey;

                    InProcServer32ServerPath(currentClsidPath);
                    TypeLibPaths(currentClsidPath);
                    AppIdPaths(currentClsidPath);
                }

                var interfaceSubKeys = _registry.GetAllSubKeys(RegistryHive.ClassesRoot, Interface, _currentView);

                foreach (var currentKey in interfaceSubKeys)
                {
                    var currentInterfacPath = @"Interface\" + currentKey;
                    InterfacePaths(currentInterfacPath);
                }

                var typeSubKeys = _registry.GetAllSubKeys(RegistryHive.ClassesRoot, TypeLib, _currentView);

                foreach (var currentKey in typeSubKeys)
                {
                    var currentTypePath = @"TypeLib\" + currentKey;
                    TypePaths(currentTypePath);
                }
            }
        }

        /// <summary>
        /// Reports an interface whose TypeLib default names a key missing under HKCR\TypeLib. It
        /// lists the subkeys first and opens TypeLib only when a subkey of that name exists. A
        /// missing key or a blank default ends the check with no finding.
        /// </summary>
        private void InterfacePaths(string currentKey)
        {
            var interfaceSubSubKeys = _registry.GetAllSubKeys(RegistryHive.ClassesRoot, currentKey, _currentView);

            if (interfaceSubSubKeys.Contains(TypeLib))
            {
                using RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, _currentView);
                using RegistryKey key = rk.OpenSubKey(currentKey + @"\TypeLib", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadKey);
                if (key == null)
                {
                    return;
                }
                // The as cast turns a non-string default into null, which the blank test treats
                // like a missing value.
                var currentValue = key.GetValue(@"", null) as string;
                if (!String.IsNullOrWhiteSpace(currentValue))
                {
                    using RegistryKey typeLib = Registry.ClassesRoot.OpenSubKey(@"TypeLib\" + currentValue);
                    if (typeLib == null) //If does not exist
                    {
                        OnEntryFound(new AbScanResultItem(RegistryHive.ClassesRoot, currentKey + @"\TypeLib", "", _currentView, AbScanTypeEnum.Classes, AbCleanActionEnum.CleanValue, true, ""));
                    }
                }
            }
        }

        private void TypePaths(string currentKey)
        {
        }

        /// <summary>
        /// Reports a CLSID whose InProcServer32 default names a file that cannot be found.
        /// existingTest starts true, so any value that is never tested counts as present and is not
        /// reported.
        /// </summary>
        private void InProcServer32ServerPath(string currentKey)
        {
            bool isExpandStringValueKind = false;
            bool existingTest = true;
            string dataValue = string.Empty;

            RegistryKey rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, _currentView);
            RegistryKey subKey = rootKey.OpenSubKey(currentKey + @"\InProcServer32", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadKey);

            if (subKey == null)
            {
                return;
            }

            // GetValueKind throws IOException when the default value is absent. In that case the
            // key is closed and the CLSID is skipped.
            try
            {
                isExpandStringValueKind =
                    subKey.GetValueKind(string.Empty) == RegistryValueKind.ExpandString;
            }
            catch (IOException)
            {
                subKey.Close();
                return;
            }
            // REG_EXPAND_SZ data is read unexpanded, so the variable text is still there for the
            // Program Files retries in CheckForFileExisting64bitEnvironmentLocations.
            if (isExpandStringValueKind)
            {

                dataValue =
                    Convert.ToString(subKey.GetValue(string.Empty, string.Empty,
                                                     RegistryValueOptions.DoNotExpandEnvironmentNames));
                dataValue = AbScannerUtils.ReplaceQutationMarks(dataValue);
                existingTest = CheckForFileExisting64bitEnvironmentLocations(dataValue);
            }
            else
            {

                // Non-string kinds such as DWORD become their text form, which is not rooted and
                // so is never reported.
                dataValue = Convert.ToString(subKey.GetValue(string.Empty, string.Empty));
                dataValue = AbScannerUtils.ReplaceQutationMarks(dataValue);

                // Only rooted results are tested. A bare name such as ole32.dll keeps existingTest
                // true. Example: %SYSTEM%\x.dll becomes a path starting with C:\WINDOWS\SYSTEM32\
                // and is then checked with File.Exists.
                if (Path.IsPathRooted(TestSystemPaths(dataValue)))
                {
                    existingTest = File.Exists(TestSystemPaths(dataValue));
                   
                }
            }
            if (!existingTest)
            {
                OnEntryFound(new AbScanResultItem(RegistryHive.LocalMachine, currentKey + @"\InProcServer32", dataValue, _currentView, AbScanTypeEnum.Classes, AbCleanActionEnum.CleanValue, true, "Default"));
            }

            subKey.Close();
        }

        /// <summary>
        /// Returns true when the expanded path exists. Otherwise it takes the first Program Files
        /// style variable it contains, swaps it for each of its two sibling forms in turn, and
        /// returns whether either result exists. The groups cannot overlap because each search term
        /// is enclosed in percent signs, so %programfiles% never matches inside %programfiles(x86)%
        /// or %commonprogramfiles%. A path with none of these variables returns true and is never
        /// reported.
        /// </summary>
        private bool CheckForFileExisting64bitEnvironmentLocations(string path)
        {
            bool result = true;
            if (File.Exists(Environment.ExpandEnvironmentVariables(path))) return true;
            if (path.ToLowerInvariant().Contains(@"%programfiles%"))
            {
                result = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace(@"%programfiles%", @"%programfiles(x86)%")));
                if (!result)
                {
                    result = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace(@"%programfiles%", @"%programfilesw6432%")));
                }
                return result;
            }
            if (path.ToLowerInvariant().Contains(@"%programfiles(x86)%"))
            {
                result = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace(@"%programfiles(x86)%", @"%programfiles%")));
                if (!result)
                {
                    result = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace(@"%programfiles(x86)%", @"%programfilesw6432%")));
                }
                return result;
            }
            if (path.ToLowerInvariant().Contains(@"%programfilesw6432%"))
            {
                result = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace(@"%programfilesw6432%", @"%programfiles%")));
                if (!result)
                {
                    result = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace(@"%programfilesw6432%", @"%programfiles(x86)%")));
                }
                return result;
            }
            if (path.ToLowerInvariant().Contains(@"%commonprogramfiles%"))
            {
                result = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace(@"%commonprogramfiles%", @"%commonprogramfiles(x86)%")));
                if (!result)
                {
                    result = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace(@"%commonprogramfiles%", @"%commonprogramfilesw6432%")));
                }
                return result;
            }
            if (path.ToLowerInvariant().Contains(@"%commonprogramfiles(x86)%"))
            {
                result = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace(@"%commonprogramfiles(x86)%", @"%commonprogramfiles%")));
                if (!result)
                {
                    result = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace(@"%commonprogramfiles(x86)%", @"%commonprogramfilesw6432%")));
                }
                return result;
            }
            if (path.ToLowerInvariant().Contains(@"%commonprogramfilesw6432%"))
            {
                result = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace(@"%commonprogramfilesw6432%", @"%commonprogramfiles%")));
                if (!result)
                {
                    result = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace(@"%commonprogramfilesw6432%", @"%commonprogramfiles(x86)%")));
                }
                return result;
            }

            return true;
        }

        /// <summary>
        /// Reports a CLSID whose TypeLib default, read from HKLM in _currentView, names no key
        /// under HKCR\TypeLib. A missing subkey, a non-string default or a blank default gives no
        /// finding.
        /// </summary>
        private void TypeLibPaths(string currentKey)
        {
            RegistryKey rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, _currentView);
            RegistryKey key = rootKey.OpenSubKey(currentKey + @"\TypeLib", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadKey);
            if (key == null)
            {
                return;
            }

            var currentValue = key.GetValue("") as string;
            if (string.IsNullOrWhiteSpace(currentValue))
            {
                return;
            }

            if (Registry.ClassesRoot.OpenSubKey(@"TypeLib\" + currentValue, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadKey) == null) //If does not exist
            {
                OnEntryFound(new AbScanResultItem(RegistryHive.LocalMachine, currentKey + @"\TypeLib", currentValue, _currentView, AbScanTypeEnum.Classes, AbCleanActionEnum.CleanValue, true, "Default"));
            }
        }

        /// <summary>
        /// Same pattern as TypeLibPaths, but for the AppID subkey checked against HKCR\AppID. The
        /// finding keeps the referenced AppID as its data.
        /// </summary>
        private void AppIdPaths(string currentKey)
        {
            RegistryKey rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, _currentView);
            var key = rootKey.OpenSubKey(currentKey + @"\AppID", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadKey);
            if (key == null)
            {
                return;
            }

            var currentValue = key.GetValue("") as string;
            if (string.IsNullOrWhiteSpace(currentValue))
            {
                return;
            }

            if (Registry.ClassesRoot.OpenSubKey(@"AppID\" + currentValue, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadKey) == null) //If does not exist
            {
                OnEntryFound(new AbScanResultItem(RegistryHive.LocalMachine, currentKey + @"\AppID", currentValue, _currentView, AbScanTypeEnum.Classes, AbCleanActionEnum.CleanValue, true, "Default"));
            }
        }

        /// <summary>
        /// Upper-cases the path and replaces only the first of %PROGRAMFILES%, %SYSTEM% and
        /// %WINDOWS% that it contains, tried in that order. Example: a path holding both %SYSTEM%
        /// and %WINDOWS% keeps %WINDOWS% as text.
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

        public override string ToString()
        {
            return !string.IsNullOrWhiteSpace(_name) ? _name : "CLSID";
        }
    }
}
