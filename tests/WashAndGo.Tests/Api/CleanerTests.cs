using System;
using System.IO;
using System.Linq;
using System.Threading;
using WashAndGo.Api;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Api.Results.ResultTree.Protocol;
using Xunit;

namespace WashAndGo.Tests.Api
{
    /// <summary>
    /// Scans the folder tree of SearchTests, then cleans Express with a backup as the program does.
    /// </summary>
    public partial class SearchTests
    {
        private string Original(string relativePath) => Path.Combine(_root, relativePath.Replace('/', Path.DirectorySeparatorChar));

        private static void Run(ProgressItem item)
        {
            var ended = new ManualResetEventSlim();
            item.Finished += (sender, args) => ended.Set();
            item.Start();
            Assert.True(ended.Wait(30000));
        }

        private Cleaner CleanExpress()
        {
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
            Assert.True(File.Exists(Original("Windows/Logs/setup.log")));
            Assert.True(File.Exists(Original("User/Documents/letter.doc")));
            var archive = cleaner.Backup.BackupFile.LocalPath;
            Assert.True(File.Exists(archive));
            Assert.Matches(@"\d{8}_\d{6}\.bk$", archive);
            // Express removes no registry entries: the registry backup is written all the same, empty.
            Assert.Equal("", File.ReadAllText(archive + ".wgreg"));
            Assert.Equal(3, cleaner.Result.Traces);
            Assert.Equal(2, Math.Floor(cleaner.Result.SizeInMB));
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
            var entry = Original("Temp/a.tmp").Replace(":", "").TrimStart('/');
            var target = Path.Combine(_root, "Restored");

            Assert.Throws<ICSharpCode.SharpZipLib.Zip.ZipException>(() => new UnzipHelper(_log, archive, "wrong").RestoreFile(entry, target));
            Assert.True(new UnzipHelper(_log, archive, "BACKUP_ARCHIVE_PASSWD").RestoreFile(entry, target));

            Assert.Equal(2 * 1024 * 1024, new FileInfo(Path.Combine(target, entry)).Length);
        }
    }
}
