using System.Collections.Generic;
using System.IO;
using System.Linq;
using DriveScan.DB;
using Xunit;

namespace WashAndGo.Tests.DriveScan
{
    public class SqliteStoreTests
    {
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
            Assert.Equal(0, db.countFiles());
            Assert.Equal(4, db.countAll());
            db.DiscardResults();
            Assert.False(File.Exists(dbFile));
        }

        [Fact]
        public void CreateTableDropsEarlierRows()
        {
            var db = new Sqlite(null, true);
            db.OpenOrCreate(null);
            db.CreateTable();
            db.addIndex(Folders);
            db.CreateTable();
            Assert.Equal(0, db.countAll());
        }
    }
}
