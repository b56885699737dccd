using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AbRegistryScanner;
using AbRegistryScanner.Scanner;
using Microsoft.Win32;
using RegCleaner;
using RegCleaner.Enums;
using WashAndGo.Api;
using WashAndGo.Api.Model;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Api.Results.ResultTree.Protocol;
using WashAndGo.Tests.Registry;
using Xunit;

namespace WashAndGo.Tests.Api
{
    using Registry = Microsoft.Win32.Registry;

    /// <summary>
    /// Scans the folder tree of SearchTests, then cleans Express with a backup as the program does.
    /// </summary>
    public partial class SearchTests
    {
        /// <summary>
        /// Tests name files by slash-separated paths under the test root; the slashes become the
        /// platform's separator.
        /// </summary>
        private string Original(string relativePath) => Path.Combine(_root, relativePath.Replace('/', Path.DirectorySeparatorChar));

        private static void Run(ProgressItem item)
        {
            var ended = new ManualResetEventSlim();
            // Finished is subscribed before Start, so a run that ends at once is not missed.
            item.Finished += (sender, args) => ended.Set();
            item.Start();
            // The 30 s limit makes a hung run fail the test instead of blocking it.
            Assert.True(ended.Wait(30000));
        }

        private Cleaner CleanExpress()
        {
            // Every call scans afresh and writes its backup into Backups under the test root.
            var search = Scan();
            var express = search.CleaningModeResults.Single(result => result.CleaningMode == CleaningMode.Express);
            var cleaner = new Cleaner(_log, search.GetCleaningInput(express), new Backup(search, Path.Combine(_root, "Backups"), false, 3.1), true);
            Run(cleaner);
            return cleaner;
        }

        [Fact]
        public void CleanExpress_WithBackup_DeletesTheJunkAndBacksThemUp()
        {
            var cleaner = CleanExpress();
            Assert.False(File.Exists(Original("Temp/a.tmp")));
            Assert.False(File.Exists(Original("Temp/sub/b.dat")));
            Assert.False(File.Exists(Original("Local/Google/Chrome/User Data/Default/Cache/data_1")));
            // Express leaves Windows logs and user documents in place.
            Assert.True(File.Exists(Original("Windows/Logs/setup.log")));
            Assert.True(File.Exists(Original("User/Documents/letter.doc")));
            var archive = cleaner.Backup.BackupFile.LocalPath;
            Assert.True(File.Exists(archive));
            // The archive name ends in eight digits, an underscore, six digits and ".bk".
            Assert.Matches(@"\d{8}_\d{6}\.bk$", archive);
            // Express removes no registry entries: the registry backup is written all the same, empty.
            Assert.Equal("", File.ReadAllText(archive + ".wgreg"));
            // The three traces are a.tmp, b.dat and Chrome's data_1.
            Assert.Equal(3, cleaner.Result.Traces);
            // a.tmp alone is 2 MB and the other two are smaller, so the total rounds down to 2.
            Assert.Equal(2, Math.Floor(cleaner.Result.SizeInMB));
            // Only a.tmp and b.dat are Temp; the Chrome cache file is counted under another
            // category.
            Assert.Equal(2, cleaner.Result.CategoryResults.Single(category => category.CleaningCategory == CleaningCategory.Temp).ItemsDeleted);
            Assert.All(cleaner.CleaningProtocol.CleanedApplications.SelectMany(cleaner.CleaningProtocol.GetDeletedFilesForApplication),
                file => Assert.Equal(DeleteStatus.DELETE_SUCCESS, cleaner.CleaningProtocol.GetDeleteStatus(file)));
        }

        /// <summary>
        /// Restore itself names WPF's MessageBoxButton and does not run under Mono; its reader,
        /// UnzipHelper, opens the archive with the password Restore uses.
        /// </summary>
        [Fact]
        public void Backup_OpensWithTheArchivePasswordAndNotWithAnother()
        {
            var archive = CleanExpress().Backup.BackupFile;
            // The archive keeps the full path without its colon or leading slash:
            // "C:\r\Temp\a.tmp" is stored as "C\r\Temp\a.tmp", and "/tmp/r/Temp/a.tmp" as
            // "tmp/r/Temp/a.tmp".
            var entry = Original("Temp/a.tmp").Replace(":", "").TrimStart('/');
            var target = Path.Combine(_root, "Restored");

            // A wrong password throws rather than returning false.
            Assert.Throws<ICSharpCode.SharpZipLib.Zip.ZipException>(() => new UnzipHelper(_log, archive, "wrong").RestoreFile(entry, target));
            Assert.True(new UnzipHelper(_log, archive, "BACKUP_ARCHIVE_PASSWD").RestoreFile(entry, target));

            // The restored file has the full 2 MB of the original a.tmp.
            Assert.Equal(2 * 1024 * 1024, new FileInfo(Path.Combine(target, entry)).Length);
        }

        [Fact]
        public void Backup_IsReadWhileAnotherReaderHasItOpen()
        {
            var archive = CleanExpress().Backup.BackupFile;
            var entry = Original("Temp/a.tmp").Replace(":", "").TrimStart('/');
            // This handle lets others only read, so UnzipHelper opens the archive only if it asks
            // for read access and shares reading.
            using (File.Open(archive.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var reader = new UnzipHelper(_log, archive, "BACKUP_ARCHIVE_PASSWD");
                // The archive holds the three files that Express deleted.
                Assert.Equal(3, reader.GetFilesCount());
                Assert.True(reader.RestoreFile(entry, Path.Combine(_root, "Restored")));
            }
        }

        /// <summary>
        /// A start history whose values name two missing programs and this test assembly, and an
        /// empty file extension key: the findings of one stale value and of the empty key, taken as
        /// RegScanner takes them, are cleaned with backup, and the backup is restored. (RegScanner's
        /// whole scan does not run under Mono: ClassesScanner needs a Windows system folder.)
        /// </summary>
        [Fact]
        public void CleanRegistryFindings_RemovesTheValueNamedOrTheEmptyKey_AndRestoreBringsThemBack()
        {
            var search = Scan();
            // A new GUID each run keeps the test away from existing UserAssist keys; top is what
            // the finally deletes.
            var count = @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{" + Guid.NewGuid() + @"}\Count";
            var top = RegistryScanTests.FirstMissing(Registry.CurrentUser, count);
            // The value names are the Rot13 forms of the paths; stale and other name programs that
            // are missing, and sound names this assembly, which exists.
            string stale = AbScannerUtils.Rot13(Original("Gone/a.exe")), other = AbScannerUtils.Rot13(Original("Gone/b.exe")), sound = AbScannerUtils.Rot13(GetType().Assembly.Location);
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(count))
                {
                    // Each value holds three bytes so that the restore can be checked by its data.
                    new[] { stale, other, sound }.ToList().ForEach(name => key.SetValue(name, new byte[] { 1, 2, 3 }));
                }

                Registry.ClassesRoot.CreateSubKey(".wgempty").Close();
                // HistoryStartScanner's finding, made here: Mono gives subkey names lower-cased, so
                // the scanner's "Count" never matches.
                var found = new List<AbScanResultItem> { new AbScanResultItem(RegistryHive.CurrentUser, count, stale, RegistryView.Default, AbScanTypeEnum.HistoryStart) };
                var scanner = new FileExtensionsScanner();
                scanner.OnEntryFound += found.Add;
                scanner.Execute();
                // Only this test's findings are kept; the scanner also reports entries that are
                // already in the registry.
                var keys = found.Where(item => item.Key == count || item.Key == ".wgempty")
                    .Select(item => RegScanner.GetBadRegistryKey(item, RegScanner.GetRegScannerType(item.ScanType))).Distinct().ToList();
                // The value finding ends in its value's name, so only that value is deleted; the
                // empty-key finding ends in the key, so the whole key is deleted.
                Assert.Equal(new[] { @"HKEY_CURRENT_USER\" + count + @"\" + stale, @"HKEY_CLASSES_ROOT\.wgempty" }, keys.Select(key => key.UIPath));
                var express = search.CleaningModeResults.Single(result => result.CleaningMode == CleaningMode.Express);
                // The search puts the scanner's findings under Registry (ResultFunctions.GetCleaningModeResults).
                express.AddItems(CleaningCategory.Registry, keys.Select(key => key.UIPath).ToList());
                // HistoryStart maps to RegistryLeftovers and FileExtensions falls to
                // SoftwareIssue, so both findings are within these types.
                var input = new CleaningInput(express, new BadRegistryKey[0], keys, RegScannerTypes.RegistryLeftovers | RegScannerTypes.SoftwareIssue, null, new long[0], new string[0]);
                var cleaner = new Cleaner(_log, input, new Backup(search, Path.Combine(_root, "Backups"), false, 3.1), true);

                Run(cleaner);

                // The two deletions are one value and one key.
                Assert.Equal(2, cleaner.DeletedRegistryKeyCount);
                Assert.Equal(2, cleaner.Result.CategoryResults.Single(category => category.CleaningCategory == CleaningCategory.Registry).ItemsDeleted);
                Assert.Null(Registry.ClassesRoot.OpenSubKey(".wgempty"));
                using (var key = Registry.CurrentUser.OpenSubKey(count))
                {
                    // Only stale was a finding, so other stays although its program is missing as
                    // well.
                    Assert.Equal(new[] { other, sound }.OrderBy(name => name), key.GetValueNames().OrderBy(name => name));
                }

                var backup = cleaner.Backup.BackupFile.LocalPath + ".wgreg";
                // The backup holds only what was removed, and sound never was.
                Assert.DoesNotContain(sound, File.ReadAllText(backup));
                RegScanner.Restore(backup, _log);
                using (var key = Registry.CurrentUser.OpenSubKey(count))
                {
                    Assert.Equal(new byte[] { 1, 2, 3 }, key.GetValue(stale));
                    // After the restore, stale is back beside other and sound: 3 values.
                    Assert.Equal(3, key.ValueCount);
                }

                Assert.NotNull(Registry.ClassesRoot.OpenSubKey(".wgempty"));
            }
            finally
            {
                // With false as the second argument, a key that is already gone raises no error,
                // so cleanup also works after an early failure.
                Registry.CurrentUser.DeleteSubKeyTree(top, false);
                Registry.ClassesRoot.DeleteSubKeyTree(".wgempty", false);
            }
        }
    }
}
