/*
 * Builds a list of installed programs with an estimate of when each last ran, and launches their
 * uninstallers. FetchAppListInfo runs on a worker task: it clears state, maps volume serial
 * numbers to drive names through WMI, gathers apps from four uninstall registry views and the MSI
 * database, reads Windows prefetch files, keeps those whose executable lies under a known install
 * folder, and pairs each app with the newest matching record. Progress, cancellation and the final
 * list are reported only through events, so callers subscribe before starting a scan. The volume
 * map and app list are instance fields that each scan clears and refills. UninstallProgramAsync
 * splits an uninstall command into file and arguments, runs it and waits for it and its direct
 * children before raising ProgramUninstalledEvent.
 */
using Microsoft.Win32;
using MoreLinq;
using Prefetch;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using WashAndGo.Helper;
using WashAndGo.Model;
using WashAndGo.Model.Enums;
using IPrefetch = Prefetch.IPrefetch;

namespace WashAndGo.Services
{
    public class UnusedAppService
    {
        /// <summary>
        /// Relative path of the uninstall key, opened under both HKLM and HKCU in both the 32-bit
        /// and 64-bit registry views.
        /// </summary>
        private const string _regKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private readonly AbLog.Commons.Interfaces.IAbLog _log;
        /// <summary>
        /// Keys are volume serial numbers in lowercase hex, values the WMI volume names;
        /// DecodeFilePath reads it, so InitDriveIds must fill it first.
        /// </summary>
        private readonly Dictionary<string, string> _volumeToDriveMap = new Dictionary<string, string>();
        /// <summary>
        /// Display names of uninstall entries skipped for having no InstallLocation; filled during
        /// a scan and cleared by Reset.
        /// </summary>
        private readonly HashSet<string> _appsWithoutInstallPath = new HashSet<string>();

        /// <summary>
        /// Apps found by the latest scan; replaced by a new list on each scan and read by position
        /// in the matching loop.
        /// </summary>
        private IList<InstalledAppInfo> _installedApps = new List<InstalledAppInfo>();

        public delegate void UnusedAppListEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised instead of AppListEventCompleted when a scan sees the token cancelled; the scan
        /// then stops with no result.
        /// </summary>
        public event UnusedAppListEventHandler AppListEventCancelled;

        /// <summary>
        /// Raised once at the end of an uncancelled scan, with one entry per found app whether or
        /// not a prefetch record matched it.
        /// </summary>
        public event EventHandler<UnusedAppListCompletedEventArgs> AppListEventCompleted;

        /// <summary>
        /// Reports scan progress from 10 to 100 with the current step; raised on the scan's worker
        /// thread, not the caller's.
        /// </summary>
        public event EventHandler<ProgressUpdatedEventArgs> AppListProgressEventUpdated;

        /// <summary>
        /// Raised after every attempt with a non-empty uninstall string, whether or not the
        /// uninstaller started or succeeded.
        /// </summary>
        public event EventHandler<ProgramUninstalledEventArgs> ProgramUninstalledEvent;

        public UnusedAppService(AbLog.Commons.Interfaces.IAbLog log)
        {
            _log = log;
        }

        /// <summary>
        /// Reads NtfsDisableLastAccessUpdate and compares its uppercase hex form against three
        /// accepted values; a missing value converts to 0 and therefore counts as enabled.
        /// </summary>
        public bool IsLastAccessTimeEnabled()
        {
            using (var hklm = Registry.LocalMachine.OpenSubKey(@"SYSTEM\ControlSet001\Control\FileSystem"))
            {
                // A DWORD with the top bit set arrives as a negative int, and ToString("X") prints
                // its two's-complement bits, so -2147483648 becomes "80000000" while 0 stays "0".
                var value = Convert.ToInt32(hklm.GetValue("NtfsDisableLastAccessUpdate")).ToString("X");
                return new string[] { "80000000", "80000002", "0" }.Contains(value);
            }
        }

        /// <summary>
        /// Writes NtfsDisableLastAccessUpdate with a value chosen by Windows build; returns false
        /// after logging if the key cannot be opened for writing or the write throws, as it does
        /// without administrator rights.
        /// </summary>
        public bool EnableLastAccessTime()
        {
            try
            {
                var newWindows = AbCommons.Helper.WindowsVersionHelper.GetClientOsInfo().BuildNumber >= 17134;
                using (RegistryKey hklm = Registry.LocalMachine.OpenSubKey(@"SYSTEM\ControlSet001\Control\FileSystem", true))
                {
                    // Hex "80000000" parses to int.MinValue, which SetValue stores as the DWORD
                    // 0x80000000; builds below 17134 get 0 instead.
                    var value = Convert.ToInt32(newWindows ? "80000000" : "0", 16);
                    hklm.SetValue("NtfsDisableLastAccessUpdate", value);
                }
                return true;
            }
            catch (Exception ex)
            {
                _log?.Warn("NtfsDisableLastAccessUpdate could not be disabled", ex);
                return false;
            }
        }

        /// <summary>
        /// Runs the whole scan on a pool thread; the returned task completes after Completed or
        /// Cancelled has been raised, and faults if a step throws.
        /// </summary>
        public async Task FetchAppListInfo(CancellationToken cancellationToken, bool isRefreshing)
        {
            await Task.Run(() =>
            {
                // Reset must precede InitDriveIds, which uses Dictionary.Add; a key left over from
                // an earlier scan would make Add throw.
                Reset();
                InitDriveIds();

                OnAppListProgressEventUpdated(new ProgressUpdatedEventArgs(10, UninstallingProgressStep.Scanning, isRefreshing));

                // ToList runs all registry and MSI readers right here, so the index loop sees a
                // fixed list; cancellation is only checked once this step finishes.
                _installedApps = GetAppInfoFromUninstallSources().ToList();
                if (cancellationToken.IsCancellationRequested)
                {
                    OnAppListEventCancelled(EventArgs.Empty);
                    return;
                }

                _log?.Info($"Found {_installedApps.Count()} installation records with usable information.");

                OnAppListProgressEventUpdated(new ProgressUpdatedEventArgs(15, UninstallingProgressStep.Detecting, isRefreshing));

                // Lazy sequence: the Count() below opens and parses every prefetch file once for
                // the log, and GetPrefetchInfoFromRaw parses them again.
                IEnumerable<IPrefetch> rawPrefetches = GetRawPrefetchData();
                _log?.Info($"Found {rawPrefetches.Count()} raw prefetch records.");
                // Install folders with a trailing backslash, used to drop prefetch records that
                // lie outside every known app folder.
                IEnumerable<string> dirs = _installedApps.Select((a) => EnsureBackslash(a.InstallLocation));

                OnAppListProgressEventUpdated(new ProgressUpdatedEventArgs(25, UninstallingProgressStep.Detecting, isRefreshing));

                // Newest first, so FirstOrDefault in the loop picks the most recent run among
                // records inside an app's folder. Records that failed to parse come as null and
                // are left out.
                IOrderedEnumerable<PrefetchFileInfo> prefetches = GetPrefetchInfoFromRaw(rawPrefetches, dirs).Where(i => i != null).OrderByDescending(i => i.LastRun);

                _log?.Info($"Filtered {prefetches.Count()} prefetch records inside known app folders.");

                if (cancellationToken.IsCancellationRequested)
                {
                    OnAppListEventCancelled(EventArgs.Empty);
                    return;
                }

                OnAppListProgressEventUpdated(new ProgressUpdatedEventArgs(50, UninstallingProgressStep.Detecting, isRefreshing));

                var result = new List<InstalledAppInfoEx>();
                var prefetchList = prefetches.ToList();
                // With no apps the loop body never runs, so the progress formula never divides by
                // zero.
                int total = _installedApps.Count();

                for (int i = 0; i < total; i++)
                {
                    var app = _installedApps[i];
                    var installPath = app.InstallLocation;

                    if (cancellationToken.IsCancellationRequested)
                    {
                        OnAppListEventCancelled(EventArgs.Empty);
                        return;
                    }

                    // The location gets a trailing backslash so only its own folder and subfolders
                    // match; an empty location matches no record.
                    var matchingPrefetch = prefetchList.FirstOrDefault(prefetch =>
                        prefetch != null && prefetch.ExecutableDirectories != null && installPath.Length > 0 &&
                        prefetch.ExecutableDirectories.Any(d => IsSubDir(d, EnsureBackslash(installPath))));

                    // LastRun and RunCount are null when no prefetch record matched the app.
                    result.Add(new InstalledAppInfoEx(app, matchingPrefetch?.LastRun, matchingPrefetch?.RunCount));

                    // Integer math spreads the second half of the bar across the apps: with 4 apps
                    // the steps are 62, 75, 87 and 100.
                    int progress = 50 + ((i + 1) * 50 / total);

                    OnAppListProgressEventUpdated(new ProgressUpdatedEventArgs(progress, UninstallingProgressStep.Detecting, isRefreshing));
                }

                OnAppListProgressEventUpdated(new ProgressUpdatedEventArgs(100, UninstallingProgressStep.DetectingFinished, isRefreshing));

                // The completed event receives a fresh copy of the result list.
                OnAppListEventCompleted(new UnusedAppListCompletedEventArgs(result.ToList()), cancellationToken);
            });
        }

        /// <summary>
        /// Runs an uninstall command line on a pool thread and waits for it; an empty command opens
        /// appwiz.cpl instead and raises no event.
        /// </summary>
        public async Task UninstallProgramAsync(string uninstallString, string displayName)
        {
            await Task.Run(async () =>
            {
                if (!string.IsNullOrEmpty(uninstallString))
                {
                    try
                    {
                        // fileName stays empty until a rule below picks the executable; arguments
                        // stays null when the command has none.
                        string fileName = "", arguments = null;

                        if (uninstallString.StartsWith("\""))
                        {
                            int index = uninstallString.IndexOf('"', 1);
                            if (index == -1)
                            {
                                throw new FormatException("Invalid uninstall string format.");
                            }

                            fileName = uninstallString.Substring(1, index - 1);
                            arguments = uninstallString.Substring(index + 1).Trim();
                        }
                        else
                        {
                            // Unquoted form: a space may belong to the path or separate arguments,
                            // so candidates are tried starting from the shortest prefix.
                            int index = uninstallString.IndexOf(' ');
                            if (index == -1)
                            {
                                fileName = uninstallString;
                            }
                            else
                            {
                                if (File.Exists(uninstallString.Substring(0, index)))
                                {
                                    fileName = uninstallString.Substring(0, index);
                                    arguments = uninstallString.Substring(index + 1).Trim();
                                }
                                else
                                {
                                    bool existsInPATH = false;

                                    // Next the first token is looked up in each PATH folder, which
                                    // resolves bare names such as MsiExec.exe /X...
                                    foreach (string path in Environment.GetEnvironmentVariable("PATH").Split(';'))
                                    {
                                        if (File.Exists(Path.Combine(path, uninstallString.Substring(0, index))))
                                        {
                                            existsInPATH = true;
                                            break;
                                        }
                                    }

                                    if (existsInPATH)
                                    {
                                        fileName = uninstallString.Substring(0, index);
                                        arguments = uninstallString.Substring(index + 1).Trim();
                                    }
                                    else
                                    {
                                        int nextSpaceIndex = uninstallString.IndexOf(' ', index + 1);
                                        while (nextSpaceIndex != -1)
                                        {
                                            string potentialFilePath = uninstallString.Substring(0, nextSpaceIndex);
                                            if (File.Exists(potentialFilePath))
                                            {
                                                fileName = potentialFilePath;
                                                arguments = uninstallString.Substring(nextSpaceIndex + 1).Trim();
                                                break;
                                            }

                                            nextSpaceIndex = uninstallString.IndexOf(' ', nextSpaceIndex + 1);
                                        }


                                        // When no prefix exists on disk the whole string becomes
                                        // the file name with no arguments, and a failed start is
                                        // logged by the inner catch.
                                        if (string.IsNullOrEmpty(fileName))
                                        {
                                            fileName = uninstallString;
                                        }
                                    }
                                }
                            }
                        }

                        // UseShellExecute is false, which lets CreateNoWindow take effect; it
                        // suppresses a console window, not windows the uninstaller opens itself.
                        var processStartInfo = new ProcessStartInfo
                        {
                            FileName = fileName,
                            Arguments = arguments,
                            RedirectStandardOutput = false,
                            RedirectStandardError = false,
                            UseShellExecute = false,
                            CreateNoWindow = true
                        };

                        using (Process process = new Process { StartInfo = processStartInfo })
                        {
                            try
                            {
                                process.Start();

                                _log?.Info($"Started uninstaller process with ID: {process.Id}");

                                // Waiting on the started process's children as well covers
                                // uninstallers that launch another process and exit first.
                                await WaitForProcessAndChildrenToExit(process.Id);

                                _log?.Info("Uninstaller process completed.");
                            }
                            catch (Exception ex)
                            {
                                _log?.Error($"Error starting uninstaller: {ex.Message}");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _log?.Error($"Error uninstaller couldn't be shown for {displayName}: {ex.Message}");
                    }

                    // Raised after success and after logged failures alike, so it does not show
                    // that the program was removed.
                    OnProgramUninstalled(new ProgramUninstalledEventArgs(displayName));
                    return;
                }
                Process.Start("appwiz.cpl");
            });
        }

        /// <summary>
        /// Each event is raised through a protected virtual method that a subclass can override;
        /// with no subscribers nothing happens.
        /// </summary>
        protected virtual void OnAppListEventCancelled(EventArgs e)
        {
            AppListEventCancelled?.Invoke(this, e);
        }

        protected virtual void OnAppListEventCompleted(UnusedAppListCompletedEventArgs e, CancellationToken cancellationToken)
        {
            AppListEventCompleted?.Invoke(this, e);
        }

        protected virtual void OnAppListProgressEventUpdated(ProgressUpdatedEventArgs e)
        {
            AppListProgressEventUpdated?.Invoke(this, e);
        }

        protected virtual void OnProgramUninstalled(ProgramUninstalledEventArgs e)
        {
            ProgramUninstalledEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Clears all per-scan state so nothing from a previous scan carries into the next one.
        /// </summary>
        private void Reset()
        {
            _volumeToDriveMap.Clear();
            _appsWithoutInstallPath.Clear();
            _installedApps.Clear();
        }

        /// <summary>
        /// Queries every volume through WMI and maps its serial number to its name, such as C:\.
        /// Volumes without a serial are skipped; a serial seen twice makes Add throw.
        /// </summary>
        private void InitDriveIds()
        {
            var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Volume");
            foreach (ManagementObject volume in searcher.Get())
            {
                var driveLetter = volume["Name"]?.ToString();
                var serial = volume["SerialNumber"];
                if (serial != null)
                {
                    // Formatting as lowercase hex turns 305419896 into "12345678", the key that
                    // DecodeFilePath looks up.
                    var serialNumber = UInt32.Parse(serial.ToString());
                    _volumeToDriveMap.Add($"{serialNumber:x}", driveLetter);
                }
            }
        }

        /// <summary>
        /// Turns each parsed prefetch record into the executable's folders, run time and run count.
        /// Records are dropped when the .pf name has no .EXE part, when the file list lacks the
        /// executable, or, if knownAppDirs is non-empty, when every folder lies outside the known
        /// app folders. A record that throws is logged and yielded as null, which the caller
        /// filters out.
        /// </summary>
        private IEnumerable<PrefetchFileInfo> GetPrefetchInfoFromRaw(IEnumerable<IPrefetch> prefetchData, IEnumerable<string> knownAppDirs)
        {
            // Captures the executable name from a prefetch file name, such as FOO.EXE from
            // ...\Prefetch\FOO.EXE-1A2B3C4D.pf; the upper-case .EXE and the .pf suffix must match
            // exactly.
            var fileNameRegex = new Regex(@"\\([^\\]+\.EXE)-.+\.pf$");

            foreach (IPrefetch record in prefetchData)
            {
                PrefetchFileInfo info = null;
                try
                {
                    Match match = fileNameRegex.Match(record.SourceFilename);
                    if (!match.Success)
                    {
                        continue;
                    }

                    var originalFileName = match.Groups[1].Value;

                    // A record lists the files the program touched; only entries ending in the
                    // executable's own name, compared case-insensitively, give its location.
                    var filenames = record.Filenames.Where(fn => fn.EndsWith(originalFileName, StringComparison.OrdinalIgnoreCase));
                    if (!filenames.Any())
                    {
                        continue;
                    }

                    // Each entry is decoded to a drive-letter path, kept only if the file still
                    // exists, and cut to its folder with a trailing backslash so IsSubDir compares
                    // whole folder names; the query is lazy and reruns these checks whenever it is
                    // enumerated.
                    var paths = filenames.Select((fn) => DecodeFilePath(fn)).Where((fn) => File.Exists(fn)).Select((fn) => Path.GetDirectoryName(fn) + "\\").Distinct();

                    // With no known app folders this filter is skipped and every parsable record
                    // is kept.
                    if (knownAppDirs.Any())
                    {
                        if (!paths.Any((p) => knownAppDirs.Any((d) => IsSubDir(p, d))))
                        {
                            continue;
                        }
                    }

                    // The first entry of LastRunTimes is used as the run time; a record with none
                    // gets DateTimeOffset.MinValue, which sorts last in the caller's newest-first
                    // order.
                    var lastRun = record.LastRunTimes.Any() ? record.LastRunTimes[0] : DateTimeOffset.MinValue;

                    info = new PrefetchFileInfo(paths, lastRun, record.RunCount);
                }
                catch (Exception ex)
                {
                    _log?.Error($"ERROR getting usable Prefetch data from {record.SourceFilename}: {ex.Message}");
                }
                yield return info;
            }
        }

        /// <summary>
        /// Lazily opens each file in the Windows Prefetch folder with the Prefetch library,
        /// silently skipping files that fail to open or parse; listing the folder itself can still
        /// throw, for example without access rights.
        /// </summary>
        private IEnumerable<IPrefetch> GetRawPrefetchData()
        {
            string prefetchFolder = Environment.ExpandEnvironmentVariables(@"%SYSTEMROOT%\Prefetch");
            foreach (var file in Directory.EnumerateFiles(prefetchFolder))
            {
                IPrefetch record = null;
                try
                {
                    record = PrefetchFile.Open(file);
                }
                catch
                {
                    continue;
                }
                if (record != null)
                {
                    yield return record;
                }
            }
        }

        /// <summary>
        /// Concatenates the 32-bit and 64-bit views of HKLM and HKCU, then MSI products, and keeps
        /// the first app per InstallLocation, so a registry entry wins over an MSI entry for the
        /// same folder. The comparison is exact and case-sensitive, so C:\App and C:\App\ count as
        /// different.
        /// </summary>
        private IEnumerable<InstalledAppInfo> GetAppInfoFromUninstallSources()
        {
            return Enumerable.Concat(
                Enumerable.Concat(
                    Enumerable.Concat(
                        Enumerable.Concat(
                            GetAppInfoFromUninstallRegistry(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(_regKey)),
                            GetAppInfoFromUninstallRegistry(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(_regKey))),
                        GetAppInfoFromUninstallRegistry(RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32).OpenSubKey(_regKey))),
                    GetAppInfoFromUninstallRegistry(RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).OpenSubKey(_regKey))),
                GetAppInfoFromMsiDatabase()).DistinctBy(i => i.InstallLocation);
        }

        /// <summary>
        /// Yields one app per subkey with a non-blank DisplayName and an InstallLocation that is an
        /// existing folder after expanding variables such as %ProgramFiles%. Entries lacking a
        /// location are noted in _appsWithoutInstallPath; those whose folder is gone are dropped
        /// without a note.
        /// </summary>
        private IEnumerable<InstalledAppInfo> GetAppInfoFromUninstallRegistry(RegistryKey regKey)
        {
            // A missing uninstall key, as on a fresh user profile, has no entries.
            if (regKey == null)
                yield break;
            string[] subKeyNames = regKey.GetSubKeyNames();

            foreach (var subKeyName in subKeyNames)
            {
                using (var subKey = regKey.OpenSubKey(subKeyName))
                {
                    var displayName = subKey.GetValue("DisplayName") as string;
                    if (!string.IsNullOrWhiteSpace(displayName))
                    {
                        var uninstallString = subKey.GetValue("UninstallString") as string;
                        var displayIcon = subKey.GetValue("DisplayIcon") as string;
                        var installLocation = subKey.GetValue("InstallLocation") as string;
                        if (string.IsNullOrWhiteSpace(installLocation))
                        {
                            _appsWithoutInstallPath.Add(displayName);
                            continue;
                        }

                        installLocation = Environment.ExpandEnvironmentVariables(installLocation);

                        if (Directory.Exists(installLocation))
                        {
                            // Executable lookup and size are done only for existing folders;
                            // GetSize may walk the whole folder tree when the registry gives no
                            // usable size.
                            var executable = GetExecutableFile(displayIcon, displayName, installLocation);
                            double size = GetSize(subKey, installLocation);
                            // InstallDate is parsed as eight digits, year, month, day; a missing
                            // or malformed value leaves MinValue, which the argument below turns
                            // into null.
                            DateTime.TryParseExact(subKey.GetValue("InstallDate") as string, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime installDate);

                            yield return new InstalledAppInfo(
                                displayName,
                                installLocation,
                                executable,
                                uninstallString,
                                subKey.GetValue("Publisher") as string,
                                displayIcon,
                                size,
                                installDate > DateTime.MinValue ? installDate : (DateTime?)null
                            );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks a main executable in three tries: DisplayIcon when it is an existing .exe file,
        /// then a top-level .exe in the install folder whose FileDescription contains the display
        /// name and not "Install", then the first top-level .exe whose path lacks "uninstall". Both
        /// text checks are case-sensitive, and any exception gives null.
        /// </summary>
        private static string GetExecutableFile(string displayIcon, string displayName, string installLocation)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(displayIcon))
                {
                    // A DisplayIcon carrying an icon index, such as app.exe,0, is not an existing
                    // file and falls through to the folder search.
                    if (File.Exists(displayIcon))
                    {
                        var fileInfo = new FileInfo(displayIcon);

                        if (fileInfo.Extension.ToLower().Equals(".exe"))
                        {
                            return displayIcon;
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(installLocation))
                {
                    if (Directory.Exists(installLocation))
                    {
                        var executableFiles = Directory.GetFiles(installLocation, "*.exe", SearchOption.TopDirectoryOnly);

                        foreach (var executableFile in executableFiles)
                        {
                            var fileInfo = FileVersionInfo.GetVersionInfo(executableFile);
                            if (!string.IsNullOrEmpty(fileInfo.FileDescription) && fileInfo.FileDescription.Contains(displayName) && !fileInfo.FileDescription.Contains("Install"))
                            {
                                return executableFile;
                            }
                        }

                        // Only the top folder is searched; FirstOrDefault gives null when every
                        // .exe path contains "uninstall".
                        return executableFiles.Length > 0 ? executableFiles.FirstOrDefault(x => !x.Contains("uninstall")) : null;
                    }
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Uses EstimatedSize only when the registry returns it as a double; otherwise it blocks on
        /// a recursive byte count of the install folder.
        /// </summary>
        private double GetSize(RegistryKey subKey, string installLocation)
        {
            if (subKey.GetValue("EstimatedSize") is Double size)
            {
                return size;
            }
            return GetDirectorySizeAsync(installLocation).Result;
        }

        /// <summary>
        /// MSI products get no executable, an empty icon path and int.MinValue as size, and their
        /// InstallLocation is not checked for existence here.
        /// </summary>
        private IEnumerable<InstalledAppInfo> GetAppInfoFromMsiDatabase()
        {
            return Helper.MsiInterop.GetMsiProductInfos().Select(msi =>
                new InstalledAppInfo(msi.ProductName, msi.InstallLocation, null, msi.UninstallString, msi.Publisher, string.Empty, int.MinValue, msi.InstallDate)
            );
        }

        /// <summary>
        /// Replaces a leading \VOLUME{xxxx-serial}\ prefix with the drive name mapped from the
        /// second hex group, so \VOLUME{01d0aaaa-12345678}\APP\A.EXE becomes C:\APP\A.EXE when
        /// 12345678 maps to C:\. Paths without that prefix come back unchanged; a serial absent
        /// from the map throws KeyNotFoundException.
        /// </summary>
        private string DecodeFilePath(string prefetchEncodedFilePath)
        {
            return Regex.Replace(prefetchEncodedFilePath, @"^\\VOLUME\{[0-9a-f]+-([0-9a-f]+)\}\\",
                (m) =>
                {
                    return _volumeToDriveMap[m.Groups[1].Value];
                });
        }

        /// <summary>
        /// Appends a backslash only when missing: C:\App becomes C:\App\, and C:\App\ is returned
        /// as is.
        /// </summary>
        private static string EnsureBackslash(string path)
        {
            if (!path.EndsWith(@"\"))
            {
                path += @"\";
            }
            return path;
        }

        /// <summary>
        /// A plain prefix test ignoring case, so it checks folders only when parent ends in a
        /// backslash: C:\App\bin\ is under C:\App\, but C:\AppData\ would also count as under
        /// C:\App.
        /// </summary>
        private static bool IsSubDir(string child, string parent)
        {
            return child.StartsWith(parent, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Sums file lengths in bytes across all subfolders on a pool thread; a missing folder
        /// gives 0. If listing the tree throws, for example on an access-denied subfolder, the
        /// total stays 0 because the loop never starts.
        /// </summary>
        private async Task<double> GetDirectorySizeAsync(string path)
        {
            return await Task.Run(() =>
            {
                double size = 0;

                if (Directory.Exists(path))
                {
                    var dirInfo = new DirectoryInfo(path);
                    try
                    {
                        foreach (var file in dirInfo.GetFiles("*", SearchOption.AllDirectories))
                        {
                            try
                            {
                                size += file.Length;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                return size;
            });
        }

        /// <summary>
        /// Blocks until the started process exits, waits 500 ms, then repeatedly waits on its
        /// direct children until WMI reports none; grandchildren are not followed. Any error, such
        /// as GetProcessById on a process that has already exited, ends the wait and is logged.
        /// </summary>
        private async Task WaitForProcessAndChildrenToExit(int processId)
        {
            try
            {
                var searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_Process WHERE ParentProcessId={processId}");

                Process.GetProcessById(processId)?.WaitForExit();

                await Task.Delay(500);

                List<ManagementObject> childrenProcesses = searcher.Get().Cast<ManagementObject>().ToList();
                // Re-querying after each round catches children started while earlier ones ran;
                // the loop ends only when the query comes back empty.
                while (childrenProcesses.Count > 0)
                {
                    foreach (ManagementObject childProcess in childrenProcesses)
                    {
                        Process.GetProcessById(Convert.ToInt32(childProcess["ProcessId"]))?.WaitForExit();
                    }

                    childrenProcesses = searcher.Get().Cast<ManagementObject>().ToList();
                }
            }
            catch (Exception ex)
            {
                _log?.Error("Error while waiting for processes to exit: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Carries the percentage, the current step and whether the scan was started as a refresh, as
    /// passed to FetchAppListInfo.
    /// </summary>
    public class ProgressUpdatedEventArgs : EventArgs
    {
        public int ProgressPercentage { get; }

        public UninstallingProgressStep Step { get; }

        public bool IsRefreshing { get; }

        public ProgressUpdatedEventArgs(int progressPercentage, UninstallingProgressStep step = UninstallingProgressStep.Scanning, bool isRefreshing = false)
        {
            ProgressPercentage = progressPercentage;
            Step = step;
            IsRefreshing = isRefreshing;
        }
    }

    /// <summary>
    /// Final scan result; the list is a copy made when the scan completes.
    /// </summary>
    public class UnusedAppListCompletedEventArgs : EventArgs
    {
        public List<InstalledAppInfoEx> AppList { get; }

        public UnusedAppListCompletedEventArgs(List<InstalledAppInfoEx> appList)
        {
            AppList = appList;
        }
    }

    public class ProgramUninstalledEventArgs : EventArgs
    {
        public string AppName { get; }

        public ProgramUninstalledEventArgs(string appName)
        {
            AppName = appName;
        }
    }
}
