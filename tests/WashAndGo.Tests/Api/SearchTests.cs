using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AbLog;
using ChuckCore.Model.Results;
using ChuckCore.Perform;
using WashAndGo.Api;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Api.Results.Blacklist;
using WashAndGo.Api.Results.ResultTree;
using Xunit;

namespace WashAndGo.Tests.Api
{
    /// <summary>
    /// Keeps the blacklist store and the application folders (LocalApplicationData, which Mono
    /// takes from XDG_DATA_HOME) in a temporary folder while the tests of the class run.
    /// </summary>
    public sealed class ApplicationDataFolder : IDisposable
    {
        /// <summary>
        /// Read as the field is initialised, before the constructor points XDG_DATA_HOME at Root,
        /// so Dispose can restore it. A null value there unsets the variable again.
        /// </summary>
        private readonly string _saved = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public ApplicationDataFolder()
        {
            // The folder exists before the variable points at it, so code that reads
            // LocalApplicationData finds a real directory.
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
        }

        /// <summary>
        /// A new name for each fixture instance, so test classes never share a blacklist store or
        /// log folder.
        /// </summary>
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "appdata-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _saved);
            // The recursive delete also removes the blacklist store and the logs the tests wrote
            // here.
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Runs Search on a folder tree that stands in for the user's folders, with the shipped
    /// WashAndGo.snf, as the program starts a quick scan.
    /// </summary>
    [Collection("Environment")]
    public partial class SearchTests : IClassFixture<ApplicationDataFolder>, IDisposable
    {
        /// <summary>
        /// These are keys of GetAllApplicationsInDictionary and of the blacklist. They have to
        /// match the application ids in the shipped WashAndGo.snf.
        /// </summary>
        private const long TempId = 636251015041693541, ChromeCacheId = 634249845749382960, LogsId = 635487911536337256;

        /// <summary>
        /// Each variable points at a folder under _root. SystemDrive maps to "", and
        /// Path.Combine(_root, "") is _root, so the recycle bin folder lies directly in _root.
        /// </summary>
        private static readonly Dictionary<string, string> Variables = new Dictionary<string, string>
        {
            { "TEMP", "Temp" }, { "WINDIR", "Windows" }, { "SystemDrive", "" }, { "USERPROFILE", "User" }, { "LOCALAPPDATA", "Local" },
        };

        private readonly string _root = Path.Combine(Path.GetTempPath(), "search-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before the constructor overwrites the variables. Dispose puts them back, and null
        /// ones become unset.
        /// </summary>
        private readonly Dictionary<string, string> _saved = Variables.Keys.ToDictionary(name => name, Environment.GetEnvironmentVariable);
        private readonly FileLog _log;
        private readonly List<Search> _searches = new List<Search>();

        public SearchTests(ApplicationDataFolder appData)
        {
            // 2 MiB, so the Temp category's SizeInMB is a little over 2 and floors to 2. Every
            // other file is 10 bytes.
            Write("Temp/a.tmp", 2 * 1024 * 1024);
            Write("Temp/sub/b.dat", 10);
            Write("Local/Google/Chrome/User Data/Default/Cache/data_1", 10);
            Write("Windows/Logs/setup.log", 10);
            Write("User/Downloads/setup.exe", 10);
            Write("$Recycle.Bin/S-1-5/$RAB12.txt", 10);
            // No category should match this file, so only 6 of the 7 files count.
            Write("User/Documents/letter.doc", 10);
            foreach (var variable in Variables)
            {
                Environment.SetEnvironmentVariable(variable.Key, Path.Combine(_root, variable.Value));
            }

            // The log lives in the fixture folder. The first test reads it for the registry
            // scanner message.
            _log = new FileLog(Path.Combine(appData.Root, "test.log"));
        }

        public void Dispose()
        {
            // Searches are disposed before the blacklist is reset and the folder they scanned is
            // deleted.
            _searches.ForEach(search => search.Dispose());
            // The blacklist is one shared instance, so an entry left by one test would hide
            // results in the next.
            ResultBlacklistManager.Instance().ResetAllValues();
            foreach (var variable in _saved)
            {
                Environment.SetEnvironmentVariable(variable.Key, variable.Value);
            }

            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Search reports item paths in lower case, so expected paths are lowered too. Write keeps
        /// the original case on disk.
        /// </summary>
        private string Full(string relativePath) => Path.Combine(_root, relativePath.Replace('/', Path.DirectorySeparatorChar)).ToLowerInvariant();

        private void Write(string relativePath, int size)
        {
            var file = Path.Combine(_root, relativePath.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, new byte[size]);
        }

        private Search Scan()
        {
            // This is a quick scan, as the program starts it. It is registered so Dispose can
            // release it.
            var search = new Search(_log, "WashAndGo", new object(), false, null, new CancellationTokenSource()) { QuickSearch = true };
            _searches.Add(search);
            var ended = new ManualResetEventSlim();
            search.Finished += (sender, args) => ended.Set();
            // Failed also ends the wait, so a failed search is reported by the status assertion
            // rather than as a 30 s timeout.
            search.Failed += (sender, args) => ended.Set();
            search.Start();
            Assert.True(ended.Wait(30000));
            Assert.Equal(StatusType.Done, search.Status);
            return search;
        }

        /// <summary>
        /// Empty categories are dropped, so ContainsKey means that something was found in that
        /// category.
        /// </summary>
        private static Dictionary<CleaningCategory, HashSet<string>> Items(Search search, CleaningMode mode) =>
            search.CleaningModeResults.Single(result => result.CleaningMode == mode).CleaningCategoryResults
                .Where(category => category.Items.Count > 0).ToDictionary(category => category.CleaningCategory, category => category.Items);

        [Fact]
        public void Start_FillsTheThreeCleaningModesWithTheFoundFiles()
        {
            var search = Scan();

            var express = Items(search, CleaningMode.Express);
            var intensive = Items(search, CleaningMode.Intensive);
            var radical = Items(search, CleaningMode.Radical);
            // The items are a set with no fixed order, so they are sorted before comparing.
            Assert.Equal(new[] { Full("Temp/a.tmp"), Full("Temp/sub/b.dat") }, express[CleaningCategory.Temp].OrderBy(name => name));
            Assert.Equal(new[] { Full("Local/Google/Chrome/User Data/Default/Cache/data_1") }, express[CleaningCategory.Cache]);
            Assert.Equal(new[] { Full("Windows/Logs/setup.log") }, intensive[CleaningCategory.Logs]);
            Assert.False(express.ContainsKey(CleaningCategory.Logs));
            Assert.Equal(new[] { Full("User/Downloads/setup.exe") }, radical[CleaningCategory.Downloads]);
            Assert.Equal(new[] { Full("$Recycle.Bin/S-1-5/$RAB12.txt") }, radical[CleaningCategory.Recycle]);
            Assert.False(intensive.ContainsKey(CleaningCategory.Downloads));
            // Each mode holds everything from the lighter mode: Express within Intensive, and
            // Intensive within Radical.
            foreach (var category in express)
            {
                Assert.Subset(intensive[category.Key], category.Value);
            }

            foreach (var category in intensive)
            {
                Assert.Subset(radical[category.Key], category.Value);
            }

            // Index 0 is Express, since the modes come in the order Express, Intensive, Radical. 2
            // MiB plus 10 bytes floors to 2 MB.
            var temp = search.CleaningModeResults[0].CleaningCategoryResults.Single(category => category.CleaningCategory == CleaningCategory.Temp);
            Assert.Equal(2, Math.Floor(temp.SizeInMB));
            // The six expected files: a.tmp, b.dat, data_1, setup.log, setup.exe and $RAB12.txt.
            Assert.Equal(6, search.NumberOfFilesAndDirsToBeDeletedOrChanged);
            // The registry scanner cannot start here (AbScanner.Init needs the Windows system folder).
            Assert.Contains("Registry scanner could not start", File.ReadAllText(_log.LogFile));
            Assert.Empty(search.RegScanner.FoundBadKeys);
        }

        [Fact]
        public void Cancel_EndsTheSearchAsCancelled()
        {
            var search = new Search(_log, "WashAndGo", new object(), false, null, new CancellationTokenSource()) { QuickSearch = true };
            var cancelled = new ManualResetEventSlim();
            search.Cancelled += (sender, args) => cancelled.Set();

            search.Cancel();
            search.Start();

            Assert.True(cancelled.Wait(30000));
        }

        [Fact]
        public void IgnoredApplicationNode_IsBlacklistedAndDropsOutOfTheNextScan()
        {
            // This runs the snf patterns directly, without a Search and without the SQLite
            // database, to get a results tree to convert.
            var performer = new ActionPerformer(null, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WashAndGo.snf"), "WashAndGo", CancellationToken.None, null, false, new List<string>(), null)
            {
                DoNotUseSqliteDatabase = true,
            };
            var done = new ManualResetEventSlim();
            WgoResults results = null;
            // The handlers below run on the raising thread as the events are raised.
            performer.NotificationMediator.InvokeEventsSynchronus = true;
            performer.NotificationMediator.WashAndGoResultsCreated += created => results = created;
            performer.NotificationMediator.ActionFinished += step => { if (step == ActionStep.Done) done.Set(); };
            performer.Execute(new object(), new Dictionary<long, bool>(), false);
            Assert.True(done.Wait(20000));
            var tree = new WgoResultsToTreeConverter(_log, results, WgoResultsToTreeConverter.ResultTreeType.AFTER_SEARCH).Tree;
            var logs = Search.GetAllApplicationsInDictionary(tree)[LogsId];
            Assert.False(logs.IgnoredByCleaner);

            // Setting the flag writes the id to the blacklist and carries the flag down to the
            // child nodes.
            logs.IgnoredByCleaner = true;

            Assert.True(ResultBlacklistManager.Instance().IsPatternIdBlacklisted(LogsId, false));
            Assert.All(logs.ChildNodes, state => Assert.True(state.IgnoredByCleaner));
            var search = Scan();
            Assert.False(Items(search, CleaningMode.Radical).ContainsKey(CleaningCategory.Logs));
            // One fewer than the full scan's 6, because setup.log drops out.
            Assert.Equal(5, search.NumberOfFilesAndDirsToBeDeletedOrChanged);

            ResultBlacklistManager.Instance().ResetAllValues();

            // Resetting the blacklist also clears the flag on a node that already exists.
            Assert.False(logs.IgnoredByCleaner);
        }

        [Fact]
        public void AnApplicationIgnoredAfterTheScan_DropsOutOfItsCounts()
        {
            var search = Scan();

            Search.GetAllApplicationsInDictionary(search.ResultsTree)[LogsId].IgnoredByCleaner = true;

            // The count is updated after the flag changes rather than at once, so the test polls
            // for up to 10 s.
            Assert.True(SpinWait.SpinUntil(() => search.NumberOfFilesAndDirsToBeDeletedOrChanged == 5, 10000));
        }

        [Fact]
        public void SoftwareCatalogue_ListsTheApplicationPatternsAndSwitchesEachOnAndOff()
        {
            // This catalogue is built without scanning. 100 is an id that must not appear in it.
            var applications = Search.GetAllApplicationsInDictionary(Search.GetAllSoftwares("WashAndGo", _log));
            Assert.Contains(TempId, applications.Keys);
            Assert.Contains(ChromeCacheId, applications.Keys);
            Assert.DoesNotContain(100L, applications.Keys);

            applications[ChromeCacheId].IgnoredByCleaner = true;

            Assert.True(ResultBlacklistManager.Instance().IsPatternIdBlacklisted(ChromeCacheId, false));
            Assert.False(applications[TempId].IgnoredByCleaner);
            // Clearing the flag removes the id from the blacklist again.
            applications[ChromeCacheId].IgnoredByCleaner = false;
            Assert.False(ResultBlacklistManager.Instance().IsPatternIdBlacklisted(ChromeCacheId, false));
        }

        [Fact]
        public void ANodeIsPartlyIgnoredOnlyWhileOneOfItsChildrenIsNotIgnored()
        {
            var applications = Search.GetAllApplicationsInDictionary(Search.GetAllSoftwares("WashAndGo", _log));
            // The node has two children, so each child's flag can change the result.
            var node = new ResultTreeNode(_log, "SEARCH", new[] { applications[TempId], applications[ChromeCacheId] }, false, null);
            applications[TempId].IgnoredByCleaner = true;
            Assert.True(node.ChildNodesPartiallyIgnoredByCleaner);

            applications[ChromeCacheId].IgnoredByCleaner = true;

            Assert.False(node.ChildNodesPartiallyIgnoredByCleaner);
        }
    }
}
