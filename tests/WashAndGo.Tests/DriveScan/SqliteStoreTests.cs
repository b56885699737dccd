using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DriveScan;
using DriveScan.DB;
using Xunit;

namespace WashAndGo.Tests.DriveScan
{
    public class SqliteStoreTests
    {
        /// <summary>
        /// The quote and brackets are special in SQL literals and GLOB patterns. Unescaped,
        /// "[cache]*" would be a character class matching folder 3 as well.
        /// </summary>
        private static readonly Dictionary<ulong, string> Folders = new Dictionary<ulong, string>
        {
            { 1, @"c:\users\o'brien\[cache]" },
            { 2, @"c:\users\o'brien\[cache]\sub" },
            { 3, @"c:\users\o'brien\cache" },
            { 4, @"c:\temp" },
        };

        private static string FoldersBelow(string folder) =>
            "SELECT path, fileName, filetype FROM indextable WHERE path GLOB '" + Sqlite.EscapeCharacters(folder) + "*'";

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void IndexesFoldersAndAnswersAnEscapedQueryWithCounts(bool inMemory)
        {
            // The file is only used in the non-memory case.
            var dbFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".db3");
            var db = new Sqlite(null, inMemory);
            db.OpenOrCreate(inMemory ? null : dbFile);
            db.CreateTable();
            db.addIndex(Folders);

            var found = db.getInfoList(FoldersBelow(@"c:\users\o'brien\[cache]")).Select(i => i.Path).ToList();

            Assert.Equal(new[] { @"c:\users\o'brien\[cache]", @"c:\users\o'brien\[cache]\sub" }, found.OrderBy(p => p));
            Assert.True(db.Exists(FoldersBelow(@"c:\temp")));
            Assert.False(db.Exists(FoldersBelow(@"c:\windows")));
            Assert.Equal(4, db.countDirectories());
            // addIndex with a dictionary stores folders only.
            Assert.Equal(0, db.countFiles());
            Assert.Equal(4, db.countAll());
            db.DiscardResults();
            // DiscardResults removes the database file.
            Assert.False(File.Exists(dbFile));
        }

        [Fact]
        public void CreateTableDropsEarlierRows()
        {
            var db = new Sqlite(null, true);
            db.OpenOrCreate(null);
            db.CreateTable();
            db.addIndex(Folders);
            // A second CreateTable starts from an empty table.
            db.CreateTable();
            Assert.Equal(0, db.countAll());
        }

        [Fact]
        public void TheStoresOfAFolderAnswerAQueryWithoutAPath()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var stores = new MultipleSqLiteDbWrapper(null, false);
            stores.OpenOrCreate(folder, new string[0]);
            stores.CreateTable();
            var rest = new Sqlite(null, false);
            // The wrapper also reads _restdb_.db3 in its folder, which is how these rows reach a
            // query without a path.
            rest.OpenOrCreate(Path.Combine(folder, "_restdb_.db3"));
            rest.addIndex(Folders);

            var found = stores.getInfoList("SELECT path, fileName, filetype FROM indextable");

            Assert.Equal(Folders.Values.OrderBy(p => p), found.Select(i => i.Path).OrderBy(p => p));
            // Both stores are closed before the folder with their files is deleted.
            rest.Close();
            stores.Close();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FilesAndFoldersAddedToTheMemoryStoreFromTwoThreadsAreAllKept()
        {
            var db = new RamDb();
            // There are 20000 folders and 20000 files, added at the same time from two threads, so
            // all 40000 must be kept.
            var folders = Enumerable.Range(0, 20000).ToDictionary(i => (ulong)i, i => @"c:\folder" + i);
            var paths = new Queue<string>(Enumerable.Range(0, 20000).Select(i => @"c:\files" + i));
            var names = new Queue<string>(Enumerable.Range(0, 20000).Select(i => "file" + i + ".tmp"));

            Parallel.Invoke(() => db.addIndex(paths, names), () => db.addIndex(folders));

            Assert.Equal(40000, db.FsInfos.Count);
        }

        [Fact]
        public void TheShellFileInfoHasTheNativeLayout()
        {
            // hIcon (pointer size) and iIcon (4 bytes) come before dwAttributes, and szDisplayName
            // follows it 4 bytes later. That is 12 and 16 in a 64-bit process, or 8 and 12 in a
            // 32-bit one.
            Assert.Equal(IntPtr.Size + 4, Marshal.OffsetOf(typeof(SHFILEINFO), "dwAttributes").ToInt32());
            Assert.Equal(IntPtr.Size + 8, Marshal.OffsetOf(typeof(SHFILEINFO), "szDisplayName").ToInt32());
        }
    }
}
