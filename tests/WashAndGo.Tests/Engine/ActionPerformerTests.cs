using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ChuckCore.Model;
using ChuckCore.Model.Results;
using ChuckCore.Perform;
using Xunit;

namespace WashAndGo.Tests.Engine
{
    /// <summary>
    /// Runs the shipped WashAndGo.snf on a folder tree that stands in for the user's folders, as
    /// Search runs it for a quick search (no SQLite index).
    /// </summary>
    [Collection("Environment")]
    public class ActionPerformerTests : IDisposable
    {
        /// <summary>
        /// Category ids of the two patterns the threshold test refers to. Found compares them with
        /// the CategoryId that the results report.
        /// </summary>
        private const long TempId = 636251015041693541, LogsId = 635487911536337256;

        /// <summary>
        /// SystemDrive maps to the root itself, so $Recycle.Bin lies directly under _root. The
        /// other variables each point at their own subfolder.
        /// </summary>
        private static readonly Dictionary<string, string> Variables = new Dictionary<string, string>
        {
            { "TEMP", "Temp" }, { "WINDIR", "Windows" }, { "SystemDrive", "" }, { "USERPROFILE", "User" }, { "LOCALAPPDATA", "Local" },
        };

        // Relative path -> category id of the pattern that finds it, 0 when no pattern does.
        private static readonly Dictionary<string, long> Files = new Dictionary<string, long>
        {
            { "Temp/a.tmp", TempId },
            { "Temp/sub/b.dat", TempId },
            { "Windows/Logs/setup.log", LogsId },
            { "Windows/Logs/readme.txt", 0 },
            { "Windows/SoftwareDistribution/Download/x.cab", 636250937830281946 },
            { "$Recycle.Bin/S-1-5/$RAB12.txt", 634254304506732354 },
            { "$Recycle.Bin/S-1-5/desktop.ini", 0 },
            { "User/Downloads/setup.exe", 636289894816788481 },
            { "User/Documents/letter.doc", 0 },
            { "Local/Google/Chrome/User Data/Default/Cache/data_1", 634249845749382960 },
            { "Local/keep.db", 0 },
        };

        private readonly string _root = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Taken before the constructor overrides the variables, so Dispose can put them back. A
        /// variable that was unset is saved as null and is removed again.
        /// </summary>
        private readonly Dictionary<string, string> _saved = Variables.Keys.ToDictionary(name => name, Environment.GetEnvironmentVariable);
        private readonly List<FileState> _created = new List<FileState>();

        public ActionPerformerTests()
        {
            // Every file is written now, so each one is new. Only the threshold test moves one
            // back in time.
            foreach (var file in Files.Keys.Select(Full))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "junk");
            }

            foreach (var variable in Variables)
            {
                // Points each variable into the temporary tree, so the paths the patterns name
                // lead there instead of to the user's folders.
                Environment.SetEnvironmentVariable(variable.Key, Path.Combine(_root, variable.Value));
            }
        }

        public void Dispose()
        {
            foreach (var variable in _saved)
            {
                Environment.SetEnvironmentVariable(variable.Key, variable.Value);
            }

            Directory.Delete(_root, true);
        }

        private string Full(string relativePath) => Path.Combine(_root, relativePath.Replace('/', Path.DirectorySeparatorChar));

        private WgoResults Run(IDictionary<long, bool> blacklistedIds, CancellationToken token, int? days = null)
        {
            var performer = new ActionPerformer(null, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WashAndGo.snf"), "WashAndGo", token, days, false, new List<string>(), null)
            {
                DoNotUseSqliteDatabase = true,
            };
            var mediator = performer.NotificationMediator;
            var done = new ManualResetEventSlim();
            WgoResults results = null;
            // Events run on the raising thread, so results and _created are already filled when
            // Done sets the wait handle.
            mediator.InvokeEventsSynchronus = true;
            mediator.WashAndGoResultsCreated += created => results = created;
            mediator.FileStateCreated += _created.Add;
            // Only the Done step ends the wait; other finished steps pass through.
            mediator.ActionFinished += step => { if (step == ActionStep.Done) done.Set(); };
            performer.Execute(new object(), blacklistedIds, false);
            // The test fails after 20 seconds rather than hanging when Done never comes.
            Assert.True(done.Wait(20000));
            return results;
        }

        /// <summary>
        /// Maps each found file to the category of its pattern's first parent directory.
        /// ToDictionary throws if a file was found twice, whether in one list or in both.
        /// </summary>
        private static Dictionary<string, long> Found(WgoResults results) =>
            results.GetFileStates("[BACKUP]").Concat(results.GetFileStates("[DELETE]"))
                .ToDictionary(state => state.FileName, state => state.FilePattern.ParentDirectories[0].CategoryId);

        /// <summary>
        /// Files mapped to 0 are never expected. Keys become full paths so they can match FileName.
        /// </summary>
        private Dictionary<string, long> Expected(Func<KeyValuePair<string, long>, bool> keep) =>
            Files.Where(file => file.Value != 0 && keep(file)).ToDictionary(file => Full(file.Key), file => file.Value);

        [Fact]
        public void Execute_FindsTheJunkOfEachPatternInItsGroup()
        {
            var results = Run(new Dictionary<long, bool>(), CancellationToken.None);

            Assert.Equal(Expected(file => true), Found(results));
            // Only the recycle bin entry goes to [DELETE]; every other find is in [BACKUP].
            Assert.Equal(new[] { Full("$Recycle.Bin/S-1-5/$RAB12.txt") }, results.GetFileStates("[DELETE]").Select(state => state.FileName));
            // Each found file raised FileStateCreated exactly once.
            Assert.Equal(Found(results).Count, _created.Count);
        }

        [Fact]
        public void Execute_LeavesOutBlacklistedPatternsAndFilesNewerThanTheThreshold()
        {
            // With a threshold of 2 days, a.tmp, now 3 days old, stays. b.dat and setup.exe,
            // written just now, drop out, and setup.log drops out through the blacklist.
            File.SetLastWriteTime(Full("Temp/a.tmp"), DateTime.Now.AddDays(-3));

            var results = Run(new Dictionary<long, bool> { { LogsId, true } }, CancellationToken.None, 2);

            Assert.Equal(Expected(file => file.Value != LogsId && file.Key != "Temp/sub/b.dat" && file.Key != "User/Downloads/setup.exe"), Found(results));
        }

        [Fact]
        public void Execute_WithACancelledToken_FindsNothingAndFinishes()
        {
            // A token cancelled before Execute raises no results event, yet the run still reaches
            // Done.
            Assert.Null(Run(new Dictionary<long, bool>(), new CancellationToken(true)));
            Assert.Empty(_created);
        }
    }
}
