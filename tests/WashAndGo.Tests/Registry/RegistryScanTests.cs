using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AbRegistryScanner;
using AbRegistryScanner.Interfaces;
using AbRegistryScanner.Scanner;
using AbRegistryWrapper.Backup;
using AbRegistryWrapper.Backup.Model;
using Microsoft.Win32;
using RegCleaner;
using Xunit;

namespace WashAndGo.Tests.Registry
{
    using Registry = Microsoft.Win32.Registry;

    /// <summary>
    /// Writes an MRU list into HKCU and two file extensions into HKCR, one whose open command
    /// names a missing file, one whose command names this test assembly; removes them afterwards.
    /// PATH and PATHEXT, which the command checks search, are set as on Windows and restored.
    /// </summary>
    [Collection("Environment")]
    public class RegistryScanTests : IDisposable
    {
        /// <summary>
        /// Placed under RunMRU so that MruScanner reports its entries.
        /// </summary>
        private const string MruKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU\wgtest";
        /// <summary>
        /// A key under the same parent that holds a Color value, which the scanner must not report.
        /// </summary>
        private const string SoundKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU\wgsound";
        /// <summary>
        /// UTF-16 bytes, as binary MRU values hold their paths.
        /// </summary>
        private static readonly byte[] Entry = Encoding.Unicode.GetBytes(@"c:\docs\a.txt");
        private readonly List<(RegistryKey Root, string Path)> _created = new List<(RegistryKey, string)>();
        private readonly List<RegistryKey> _open = new List<RegistryKey>();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _savedPath = Environment.GetEnvironmentVariable("PATH");
        private readonly string _savedPathExt = Environment.GetEnvironmentVariable("PATHEXT");

        public RegistryScanTests()
        {
            // Only .com and .exe count as program extensions in the command checks.
            Environment.SetEnvironmentVariable("PATHEXT", ".com;.exe");
            var mru = Create(Registry.CurrentUser, MruKey);
            mru.SetValue("a", Entry);
            // MRUList names "a" as the value that holds the entry.
            mru.SetValue("MRUList", Encoding.Unicode.GetBytes("a"));
            Create(Registry.CurrentUser, SoundKey).SetValue("Color", Entry);
            // The open command's default value names a path that does not exist, so it is
            // reported.
            Create(Registry.ClassesRoot, @".wgmissing\shell\open\command").SetValue("", "/no/such/wgapp.exe");
            // This command names this test assembly, which exists, so it is not reported.
            Create(Registry.ClassesRoot, @".wgsound\shell\open\command").SetValue("", typeof(RegistryScanTests).Assembly.Location);
        }

        private RegistryKey Create(RegistryKey root, string path)
        {
            // FirstMissing must run before CreateSubKey. Afterwards every part exists, and First
            // would throw.
            _created.Add((root, FirstMissing(root, path)));
            _open.Add(root.CreateSubKey(path));
            return _open.Last();
        }

        /// <summary>
        /// The topmost key of path that does not exist yet: deleting it removes all that creating path adds.
        /// </summary>
        internal static string FirstMissing(RegistryKey root, string path)
        {
            var parts = path.Split('\\');
            // Tries prefixes shortest first: for A\B\C it checks A, then A\B, then A\B\C. First
            // throws if the whole path already exists.
            return Enumerable.Range(1, parts.Length).Select(n => string.Join(@"\", parts.Take(n))).First(p => { using (var key = root.OpenSubKey(p)) return key == null; });
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", _savedPath);
            Environment.SetEnvironmentVariable("PATHEXT", _savedPathExt);
            // Opened keys are closed before their trees are deleted.
            _open.ForEach(k => k.Close());
            // False, so a tree that is already gone does not throw.
            _created.ForEach(c => c.Root.DeleteSubKeyTree(c.Path, false));
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        private static List<AbScanResultItem> Scan()
        {
            var found = new List<AbScanResultItem>();
            // Both scanners report into one list.
            foreach (var scanner in new IScanner[] { new MruScanner(), new FileExtensionsScanner() })
            {
                scanner.OnEntryFound += found.Add;
                scanner.Execute();
            }

            return found;
        }

        private static bool Has(List<AbScanResultItem> found, string key, string valueName) =>
            found.Any(i => i.Key.Equals(key, StringComparison.OrdinalIgnoreCase) && i.ValueName == valueName);

        [Fact]
        public void ScanFindsMruListsAndCommandsOfMissingFilesButNotSoundEntries()
        {
            var found = Scan();

            Assert.True(Has(found, MruKey, "a"));
            Assert.Equal(@"c:\docs\a.txt", found.First(i => i.ValueName == "a").Value);
            // The unnamed default value is reported under the name "Default".
            Assert.True(Has(found, @".wgmissing\shell\open\command", "Default"));
            Assert.False(Has(found, SoundKey, "Color"));
            Assert.DoesNotContain(found, i => i.Key.StartsWith(".wgsound", StringComparison.OrdinalIgnoreCase));
        }

        [Fact]
        public void ScanFindsMruEntriesKeptAsTextAndThoseHeldByTheListedKeyItself()
        {
            // A second MRU value kept as a string instead of bytes.
            _open[0].SetValue("b", @"c:\docs\b.txt");
            // A key outside RunMRU whose File1 value is itself the listed entry.
            Create(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Applets\Paint\Recent File List").SetValue("File1", @"c:\docs\c.png");

            var found = Scan();

            Assert.Equal(@"c:\docs\b.txt", found.Single(i => i.ValueName == "b").Value);
            Assert.Equal(@"c:\docs\c.png", found.Single(i => i.ValueName == "File1").Value);
        }

        [Fact]
        public void ScanKeepsOpenCommandsThatQuoteAnExistingProgramBeforeItsArguments()
        {
            // The quoted program exists. The quotes and the "%1" argument must be split off before
            // the file is checked.
            Create(Registry.ClassesRoot, @".wgquoted\shell\open\command").SetValue("", "\"" + typeof(RegistryScanTests).Assembly.Location + "\" \"%1\"");

            Assert.DoesNotContain(Scan(), i => i.Key.StartsWith(".wgquoted", StringComparison.OrdinalIgnoreCase));
        }

        [Fact]
        public void CheckPathFindsProgramsOnThePathAndPathsWithDoubleSpacesBeforeTheirParameters()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "wgtool.exe"), "");
            File.WriteAllText(Path.Combine(_folder, "wg  tool.exe"), "");
            Environment.SetEnvironmentVariable("PATH", _folder);

            // "wgtool" with no extension is found through PATH and PATHEXT, and "/s" comes back as
            // the second part.
            Assert.Equal(new[] { Path.Combine(_folder, "wgtool.exe"), "/s" }, AbScannerUtils.CheckPath("wgtool /s"));
            // A full path with two spaces inside its name is kept whole; only the text after it is
            // the parameter.
            Assert.Equal(new[] { Path.Combine(_folder, "wg  tool.exe"), "/s" }, AbScannerUtils.CheckPath(Path.Combine(_folder, "wg  tool.exe") + " /s"));
        }

        [Fact]
        public void BackupOfFoundEntriesIsRestoredAfterTheyWereRemoved()
        {
            // Keeps only the entries this class wrote, whose keys contain "wg".
            var items = Scan().Where(i => i.Key.IndexOf("wg", StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(i => new AbRegistryBackupItem(i.RegistryView, i.RegistryHive, i.Key, i.ValueName, i.Value)).ToList();
            Directory.CreateDirectory(_folder);
            new AbRegistryBackup().StartBackup(_folder, items, out _);
            // The backup is taken first, then the entries are removed, so Restore has something to
            // bring back.
            _open[0].DeleteValue("a");
            Registry.ClassesRoot.DeleteSubKeyTree(".wgmissing");

            // StartBackup writes exactly one .wgreg file into the folder.
            RegScanner.Restore(Directory.GetFiles(_folder, "*.wgreg").Single(), null);

            Assert.Equal(Entry, Registry.CurrentUser.OpenSubKey(MruKey).GetValue("a"));
            // The value is restored as binary, not as text.
            Assert.Equal(RegistryValueKind.Binary, Registry.CurrentUser.OpenSubKey(MruKey).GetValueKind("a"));
            Assert.Equal("/no/such/wgapp.exe", Registry.ClassesRoot.OpenSubKey(@".wgmissing\shell\open\command").GetValue(""));
        }
    }
}
