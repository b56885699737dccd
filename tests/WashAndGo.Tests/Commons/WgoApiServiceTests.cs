using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using AbLog;
using WashAndGo.Api;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Common.Services;
using WashAndGo.Commons.Services;
using WashAndGo.Tests.Api;
using Xunit;

namespace WashAndGo.Tests.Commons
{
    /// <summary>
    /// Scans and cleans a folder tree that the patterns' environment variables point at, through the
    /// service the program gets from WgoApiFactory.
    /// </summary>
    [Collection("Environment")]
    public class WgoApiServiceTests : IClassFixture<ApplicationDataFolder>, IDisposable
    {
        private static readonly string[] Variables = { "TEMP", "WINDIR", "SystemDrive", "USERPROFILE", "LOCALAPPDATA" };

        private readonly string _root = Path.Combine(Path.GetTempPath(), "wgoapi-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved by index, so Dispose can pair each value with Variables[i].
        /// </summary>
        private readonly string[] _saved = Variables.Select(Environment.GetEnvironmentVariable).ToArray();
        private readonly CommonsStore _store = new CommonsStore();
        private readonly WgoApiService _service;
        private readonly ManualResetEventSlim _scanEnded = new ManualResetEventSlim();
        private ScanFinishedEventArgs _scanFinished;

        public WgoApiServiceTests(ApplicationDataFolder appData)
        {
            foreach (var file in new[] { "Temp/a.tmp", "Temp/sub/b.dat", "Windows/Logs/setup.log", "User/Documents/letter.doc" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(file)));
                // a.tmp is 2 MiB, and the other three files are 10 bytes.
                File.WriteAllBytes(Full(file), new byte[file == "Temp/a.tmp" ? 2 * 1024 * 1024 : 10]);
            }

            Environment.SetEnvironmentVariable("TEMP", Full("Temp"));
            Environment.SetEnvironmentVariable("WINDIR", Full("Windows"));
            // SystemDrive is _root itself.
            Environment.SetEnvironmentVariable("SystemDrive", _root);
            Environment.SetEnvironmentVariable("USERPROFILE", Full("User"));
            Environment.SetEnvironmentVariable("LOCALAPPDATA", Full("Local"));
            // The log goes in the fixture folder, and results are stored in this test's own
            // application folder.
            _service = WgoApiFactory.CreateWgoApiService(new FileLog(Path.Combine(appData.Root, "wgoapi.log")), _store.App.AppName,
                new CleaningResultService(null, _store.App), key => key, 3.1, null, null, null, null);
            // _scanFinished is written before the event is set, so it can be read once Wait
            // returns.
            _service.ScanFinished += (sender, args) => { _scanFinished = args; _scanEnded.Set(); };
        }

        public void Dispose()
        {
            // Search stays null when no scan was prepared, hence the ?. call.
            _service.Search?.Dispose();
            for (var i = 0; i < Variables.Length; i++)
            {
                Environment.SetEnvironmentVariable(Variables[i], _saved[i]);
            }

            _store.Dispose();
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Unlike SearchTests this keeps the case, because it is used for file access. Expected
        /// result paths are lowered where they are compared.
        /// </summary>
        private string Full(string relativePath) => Path.Combine(_root, relativePath.Replace('/', Path.DirectorySeparatorChar));

        private Search PrepareQuickScan(params string[] cleaningExceptions)
        {
            var search = _service.PrepareScan(cleaningExceptions, false);
            // QuickSearch has to be set after PrepareScan returns the search and before StartScan
            // runs it.
            search.QuickSearch = true;
            return search;
        }

        private CleaningModeResult Scan(string cleaningException, CleaningMode mode)
        {
            PrepareQuickScan(Full(cleaningException));
            _service.StartScan();
            Assert.True(_scanEnded.Wait(30000));
            return _scanFinished.CleaningModeResults.Single(result => result.CleaningMode == mode);
        }

        [Fact]
        public void Scan_ReportsItsStatusAndFinishesWithTheCleaningModeResults()
        {
            var senders = new ConcurrentBag<object>();
            _service.ScanStatusChanged += (sender, args) => senders.Add(sender);

            var express = Scan("Temp/sub", CleaningMode.Express);

            Assert.False(_scanFinished.Cancelled);
            Assert.False(_scanFinished.FinishedWithError);
            Assert.Equal("Express Intensive Radical", string.Join(" ", _scanFinished.CleaningModeResults.Select(result => result.CleaningMode)));
            // The cleaning exception keeps b.dat out of the results.
            Assert.Equal(new[] { Full("Temp/a.tmp").ToLowerInvariant() }, express.CleaningCategoryResults.Single(category => category.CleaningCategory == CleaningCategory.Temp).Items);
            Assert.NotEmpty(senders);
            // The status events are raised with the Search as sender.
            Assert.All(senders, sender => Assert.IsType<Search>(sender));
        }

        [Fact]
        public void ScanResultsTree_HoldsTheFoundApplicationsAndTheirFilesUnderSearch()
        {
            // The older cleaner form's review of a scan reads this tree of the service's search.
            Scan("Temp/sub", CleaningMode.Express);

            var applications = _service.Search.ResultsTree.GetChildNodeWithName("SEARCH").ChildNodes.ToList();

            Assert.All(applications, application => Assert.Equal(ResultTreeNodeType.APPLICATION, application.TreeNodeType));
            var files = applications.SelectMany(application => application.GetAllSubnodesOfType(ResultTreeNodeType.FILE)).Select(file => file.Name).ToList();
            // The cleaning exception keeps b.dat out of the tree as well.
            Assert.Equal(new[] { "a.tmp", "setup.log" }, files.OrderBy(name => name));
        }

        [Fact]
        public void CleanupOfOneMode_DeletesItsFilesWritesTheBackupArchiveAndStoresTheResult()
        {
            var express = Scan("User/Documents", CleaningMode.Express);
            var progress = new ConcurrentBag<int>();
            var ended = new ManualResetEventSlim();
            CleanupFinishedEventArgs finished = null;
            _service.CleanupProgressChanged += (sender, args) => progress.Add(args.ProgressValue);
            _service.CleanupFinished += (sender, args) => { finished = args; ended.Set(); };

            // Express covers a.tmp and b.dat but not setup.log, which only Intensive lists. The
            // backup is written to Backups with the password "secret".
            _service.StartCleanup(express, true, Full("Backups"), ReportType.NO_REPORT, "secret");

            Assert.True(ended.Wait(30000));
            Assert.False(finished.FinishedWithError);
            Assert.False(File.Exists(Full("Temp/a.tmp")));
            Assert.False(File.Exists(Full("Temp/sub/b.dat")));
            Assert.True(File.Exists(Full("Windows/Logs/setup.log")));
            Assert.Contains(100, progress);
            var archive = Directory.GetFiles(Full("Backups"), "*.bk").Single();
            // The entry name is the full path without the colon or leading slash. For example,
            // "C:\x" becomes "C\x" and "/tmp/x" becomes "tmp/x".
            var entry = Full("Temp/a.tmp").Replace(":", "").TrimStart('/');
            // The default password fails, so the archive has to be opened with the one passed to
            // StartCleanup.
            Assert.Throws<ICSharpCode.SharpZipLib.Zip.ZipException>(() => new UnzipHelper(null, new Uri(archive), "BACKUP_ARCHIVE_PASSWD").RestoreFile(entry, Full("Restored")));
            Assert.True(new UnzipHelper(null, new Uri(archive), "secret").RestoreFile(entry, Full("Restored")));
            // Two traces: a.tmp and b.dat.
            Assert.Equal(2, finished.Result.Traces);
            var reloaded = new CleaningResultService(null, _store.App);
            Assert.Equal(2, reloaded.LastCleaningResult.Traces);
            // The store is new, so the all-time total equals this one cleanup.
            Assert.Equal(finished.Result.SizeInMB, reloaded.AllTimeCleaningResult.SizeInMB);
        }

        [Fact]
        public void CancelledScan_EndsCancelled()
        {
            var cancelled = new ManualResetEventSlim();
            _service.ScanCancelled += (sender, args) => cancelled.Set();
            PrepareQuickScan();

            _service.StartScan();
            // The cancel comes right after the start, so the scan is stopped while it runs.
            _service.CancelScan();

            Assert.True(_scanEnded.Wait(30000));
            Assert.True(cancelled.IsSet);
            Assert.True(_scanFinished.Cancelled);
            Assert.False(_scanFinished.FinishedWithError);
        }
    }
}
