using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AbCommons.Models;
using AbLog;
using FusionComparison.Services;
using FusionGlobal.Enums;
using FusionGlobal.Models;
using FusionScanner;
using Xunit;
using ZetaLongPaths;

namespace WashAndGo.Tests.Fusion
{
    // The comparison worker (ComparisonController) names WPF types and reads NTFS access rules, so it
    // does not run under Mono; the comparison is tested through its content comparison service.
    public class DuplicateFinderTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own folder, so parallel runs do not see each other's files.
        /// </summary>
        private readonly DirectoryInfo _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "fusion-" + Guid.NewGuid().ToString("N")));
        private readonly FileLog _log = new FileLog(Path.Combine(Path.GetTempPath(), "fusion-tests.log"));

        public DuplicateFinderTests()
        {
            // There are two pairs of equal content, a and b, plus one unique file. c1 and c2 have
            // the same length but differ in their last byte, so equal size alone does not make
            // them duplicates.
            foreach (var (name, content) in new[] { ("a1.jpg", "AAAA"), ("a2.jpg", "AAAA"), ("b1.txt", "BBBBBB"), ("b2.txt", "BBBBBB"), ("unique.txt", "UUUUUUUUU"), ("c1.png", "CCCCCCC1"), ("c2.png", "CCCCCCC2") })
                File.WriteAllText(Path.Combine(_dir.FullName, name), content);
        }

        public void Dispose()
        {
            _dir.Delete(true);
            File.Delete(_log.LogFile);
        }

        /// <summary>
        /// Flattens the scanner's groups into one list of full paths, keeping their order.
        /// </summary>
        private List<string> Scan(bool onlyMediaFiles, params string[] moreFolders)
        {
            var done = new TaskCompletionSource<List<string>>();
            // The scanner strips a two-character volume prefix ("D:") from a folder; a doubled slash gives a Linux path that shape.
            var config = new FusionConfiguration(ScanLocation.Folders, moreFolders.Prepend(_dir.FullName).Select(folder => "/" + folder).ToArray(), new ExpertConfiguration { OnlyMediaFiles = onlyMediaFiles });
            new ScanController(config, new ScanAnalytics(), _log, new AppInformation())
            {
                // Called on the scanner's thread. A second finish would throw, since a
                // TaskCompletionSource takes only one result.
                DuplicateScanFinishedEvent = (found, analytics) => done.SetResult(found.Values.SelectMany(files => files).Select(f => f.FullPath).ToList())
            }.Scan();
            // The test fails after 30 seconds instead of hanging when the scan never finishes.
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(30)));
            return done.Task.Result;
        }

        [Theory]
        [InlineData(ComparisonAlgorithm.MD5)]
        [InlineData(ComparisonAlgorithm.ByteByByte)]
        public void ScanAndComparisonFindTheBlocksOfEqualFiles(ComparisonAlgorithm algorithm)
        {
            var files = Scan(false).Select(f => new ZlpFileInfo(f)).ToList();
            var service = new FileComparisonService(new FusionConfiguration(ScanLocation.Folders, null, new ExpertConfiguration()), _log);

            var blocks = service.CompareBulkFiles(files, algorithm, new BackgroundWorker(), new ScanProgress());

            // The scan keeps all seven files, unique.txt too; only the comparison forms blocks.
            Assert.Equal(7, files.Count);
            // A block's key plus its values make one set of equal files. c1 and c2 differ, and
            // unique.txt has no partner.
            Assert.Equal(new[] { "a1.jpg a2.jpg", "b1.txt b2.txt" }, blocks.Select(b => string.Join(" ", b.Value.Prepend(b.Key).Select(f => Path.GetFileName(f.FullName)).OrderBy(n => n))).OrderBy(n => n));
            // Each block holds exactly one other file, and the key is the one that comes earlier
            // in the scanned list.
            Assert.All(blocks, b => Assert.True(files.IndexOf(b.Key) < files.IndexOf(b.Value.Single())));
        }

        [Fact]
        public void AFolderScanWithoutFoldersFailsAndEndsThroughTheCancelEvent()
        {
            var cancelled = new TaskCompletionSource<bool>();
            // An empty folder list is the failing input.
            new ScanController(new FusionConfiguration(ScanLocation.Folders, new string[0], new ExpertConfiguration()), new ScanAnalytics(), _log, new AppInformation())
            {
                DuplicateScanFinishedEvent = (found, analytics) => cancelled.SetResult(false),
                ProcessCancelEvent = analytics => cancelled.SetResult(true)
            }.Scan();

            Assert.True(cancelled.Task.Wait(TimeSpan.FromSeconds(30)));
            // True means the cancel event ended the scan, not the finish event.
            Assert.True(cancelled.Task.Result);
        }

        [Fact]
        public void FoldersOnOneDriveGiveOneListSortedBySize()
        {
            // A sibling of _dir on the same drive, so both folders are scanned together.
            var other = Directory.CreateDirectory(_dir.FullName + "-other");
            try
            {
                File.WriteAllText(Path.Combine(other.FullName, "small.txt"), "S");
                var sizes = Scan(false, other.FullName).Select(f => new FileInfo(f).Length).ToList();

                // The seven files of _dir plus small.txt.
                Assert.Equal(8, sizes.Count);
                // The combined list is in ascending size over both folders.
                Assert.Equal(sizes.OrderBy(size => size), sizes);
            }
            finally
            {
                other.Delete(true);
            }
        }

        [Fact]
        public void OnlyMediaFilesKeepsTheMediaFiles()
        {
            // The .txt files drop out; only the .jpg and .png files remain.
            Assert.Equal(new[] { "a1.jpg", "a2.jpg", "c1.png", "c2.png" }, Scan(true).Select(Path.GetFileName).OrderBy(n => n));
        }
    }
}
