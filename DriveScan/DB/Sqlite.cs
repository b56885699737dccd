/*
 * Keeps scan results in one SQLite table, indextable, with the columns path, fileName and filetype
 * ('d' for directory, 'f' for file, 'u' otherwise), stored either in a file or in an in-memory
 * database. Callers open the database with Open or OpenOrCreate, call CreateTable to drop and
 * rebuild the table with its indexes, and then feed batches through the addIndex overloads; each
 * batch runs in one transaction under a lock on the instance. File-count progress is raised on the
 * WPF dispatcher. Queries arrive as raw SQL text. In file mode getInfoList and getStringList open
 * a fresh connection for each attempt, while in memory mode all work goes through the single
 * shared connection.
 */
using AbLog.Commons.Interfaces;
using DriveScan.EventArgs;
using DriveScan.Indexer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

namespace DriveScan.DB
{
    internal class Sqlite : IDatabase
    {
        /// <summary>
        /// SQLite's data source name for a private in-memory database; each connection to it gets
        /// its own empty database, which is why memory mode routes every call through _connection.
        /// </summary>
        private const string MemDbString = ":memory:";
        /// <summary>
        /// Applied as DefaultTimeout to every connection this class opens.
        /// </summary>
        private const int ConnectionDefaultTimeout = 1000;
        
        /// <summary>
        /// Path given to Open or OpenOrCreate; Open replaces it with ":memory:" in memory mode,
        /// while OpenOrCreate stores the path it was given. CreateAndOpenConnection builds its data
        /// source from it, and DiscardResults deletes it.
        /// </summary>
        private string _dbFile;
        /// <summary>
        /// Shared connection used for writes, counts, Exists and getDrives, and in memory mode for
        /// reads as well.
        /// </summary>
        private SQLiteConnection _connection;
        private readonly bool _useMemDb;
        /// <summary>
        /// Draws the random report intervals used by addIndex(Queue, Queue).
        /// </summary>
        private readonly Random r = new Random(DateTime.Now.Millisecond);
        /// <summary>
        /// Running total of file rows committed by the addIndex overloads; it is the number
        /// reported in progress events, and no member here resets it after construction.
        /// </summary>
        private int _fileEntriesCount;

        /// <summary>
        /// When set, the directory overload of addIndex returns without writing anything.
        /// </summary>
        private readonly bool _doNotSaveDirectories;
        private readonly IAbLog _log;
        public event Action<CreatingDatabaseEventArgs> NumberOfFilesScannedChanged;

        public void InvokeNumberOfFilesScannedChanged(CreatingDatabaseEventArgs e)
        {
            NumberOfFilesScannedChanged?.Invoke(e);
        }
        /// <summary>
        /// Builds the event args but dispatches only when count is above 0, so a report of 0 never
        /// reaches subscribers. Dispatcher.Invoke is synchronous, so the insert loop waits until
        /// every handler has run; it needs a running WPF Application, because Application.Current
        /// is dereferenced.
        /// </summary>
        private void PublishInfoNumberCount(in int count, in string path)
        {
            CreatingDatabaseEventArgs e = new CreatingDatabaseEventArgs(this, count, path);
            if (count > 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => InvokeNumberOfFilesScannedChanged(e)));
            }
        }

        /// <summary>
        /// Returns _synclock, but the addIndex methods of this class lock on the instance itself,
        /// not on this object.
        /// </summary>
        public object Synclock => _synclock;
        /// <summary>
        /// Any read of this property throws NotSupportedException.
        /// </summary>
        public IDictionary<string, Info> FsInfos => throw new NotSupportedException();

        private readonly object _synclock = new object();

        /// <summary>
        /// The storage mode and the directory switch are readonly, so they are fixed for the
        /// lifetime of the instance.
        /// </summary>
        public Sqlite(IAbLog log, bool useMemoryDatabase, bool doNotSaveDirectories = false)
        {
            _useMemDb = useMemoryDatabase;
            _fileEntriesCount = 0;
            _doNotSaveDirectories = doNotSaveDirectories;
            _log = log;
        }

        /// <summary>
        /// In memory mode only the reference is dropped and Close is not called. In file mode the
        /// connection is closed and then the file is deleted; each step has its own try, so a
        /// failed close still attempts the delete, and errors are logged, not rethrown. _connection
        /// still refers to the closed connection afterwards.
        /// </summary>
        public void DiscardResults()
        {
            if (_useMemDb)
            {
                _connection = null;
            }
            else 
            {
                if (!string.IsNullOrEmpty(_dbFile))
                {
                    if (File.Exists(_dbFile))
                    {
                        try
                        {
                            _connection?.Close();
                        }
                        catch (Exception ex)
                        {
                            _log?.Error(ex);
                        }
                        try
                        {
                            if (!string.IsNullOrWhiteSpace(_dbFile))
                            {
                                File.Delete(_dbFile);
                            }
                        }
                        catch (Exception ex)
                        {
                            _log?.Error(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// db must not be null. In file mode the file must already exist, otherwise
        /// FileNotFoundException is thrown; in memory mode existence is ignored. An existing
        /// connection is kept in memory mode, while in file mode it is replaced when it is null or
        /// not in the Open state. A connection failure surfaces as SQLiteException.
        /// </summary>
        public void Open(string db)
        {
            if (db != null)
            {
                try
                {
                    if (File.Exists(db) || _useMemDb)
                    {
                        _dbFile = _useMemDb ? MemDbString : db;
                        try
                        {
                            if (_useMemDb)
                            {
                                if (_connection == null) { _connection = CreateAndOpenConnection(); }
                            }
                            else
                            {
                                if(_connection == null) { _connection = CreateAndOpenConnection(); }
                                else if (_connection.State != System.Data.ConnectionState.Open) { _connection = CreateAndOpenConnection(); };
                            }
                        }
                        catch (Exception e)
                        {
                            _log?.Error(e);
                            throw new SQLiteException("Error", e);
                        }
                    }
                    else
                    {
                        throw new FileNotFoundException(db);
                    }
                }
                catch (Exception e)
                {
                    _log?.Error(e);
                    throw;
                }
            }
            else throw new ArgumentNullException();
        }

        /// <summary>
        /// Makes up to three attempts 100 ms apart; if the third attempt fails, it throws an
        /// Exception whose message carries the connection string and whose inner exception is the
        /// last error.
        /// </summary>
        private SQLiteConnection CreateAndOpenConnection()
        {
            var str = "Data Source=" + _dbFile;

            for (int i = 1; i <= 3; i++)
            {
                try
                {
                    var conn = new SQLiteConnection(str) {DefaultTimeout = ConnectionDefaultTimeout};
                    conn.Open();
                    return conn;
                }
                catch (Exception e)
                {
                    if (i < 3)
                    {
                        Thread.Sleep(100);
                        continue;
                    }
                    else
                    {
                        throw new Exception("Exception while creating connection. Connection string: '" + str + "'.", e);
                    }
                }
            }
            throw new Exception("Exception while creating connection. Connection string: '" + str + "'.");
        }

        /// <summary>
        /// In memory mode db may be null. A missing file is created empty. A new connection is
        /// always opened and assigned to _connection.
        /// </summary>
        public void OpenOrCreate(string db, string[] drives = null)
        {
            if ((db != null) || _useMemDb)
            {
                try
                {
                    if (File.Exists(db) || _useMemDb)
                    {
                        _dbFile = db;
                    }
                    else
                    {
                        // File.Create returns an open stream; closing it at once releases the
                        // handle before SQLite opens the file.
                        File.Create(db).Close();
                        _dbFile = db;
                    }
                }
                catch (Exception e)
                {
                    // Any failure while checking or creating the file surfaces as this
                    // IOException.
                    var e1 = new IOException("File not exists and can´t be created", e);
                    _log?.Error(e);
                    _log?.Error(e1);
                    throw e1;
                }
                try
                {
                    // In memory mode the data source is ":memory:" whatever db holds, while
                    // _dbFile keeps db.
                    string str = "Data Source=" + (_useMemDb ? MemDbString : _dbFile);
                    _connection = new SQLiteConnection(str) {DefaultTimeout = ConnectionDefaultTimeout};
                    _connection.Open();
                }
                catch (Exception e)
                {
                    _log?.Error(e);
                    throw new SQLiteException("Error initializing Database '" + _connection?.ConnectionString + "':", e);
                }
            }
            else throw new ArgumentNullException();
        }

        public void CreateTable()
        {
            try
            {
                string cmdText = "DROP TABLE IF EXISTS " + "indextable";
                SQLiteCommand sqlCmd;
                using (sqlCmd = _connection.CreateCommand())
                {
                    sqlCmd.CommandType = System.Data.CommandType.Text;
                    sqlCmd.CommandText = cmdText;
                    sqlCmd.ExecuteScalar();
                }

                //(path,fileName,filetype)
                StringBuilder sbCreateCmd = new StringBuilder("" + "PRAGMA case_sensitive_like = OFF;" + "CREATE TABLE IF NOT EXISTS ");
                sbCreateCmd.Append("indextable");
                // path and filetype reject NULL by failing the statement, while fileName may be
                // NULL, which directory rows use; SQLite does not enforce the 255 length.
                sbCreateCmd.Append("([path] TEXT NOT NULL ON CONFLICT FAIL, [fileName] VARCHAR2(255), [filetype] CHAR(1) NOT NULL ON CONFLICT FAIL);");
                sbCreateCmd.Append("CREATE INDEX IDX_indextable_path ON indextable(path collate nocase);");
                sbCreateCmd.Append("CREATE INDEX IDX_indextable_fileName ON indextable(fileName collate nocase);");
                sbCreateCmd.Append("CREATE INDEX IDX_indextable_filetype ON indextable(filetype collate nocase);");
                cmdText = sbCreateCmd.ToString();
                using (sqlCmd = _connection.CreateCommand())
                {
                    sqlCmd.CommandType = System.Data.CommandType.Text;
                    sqlCmd.CommandText = cmdText;
                    sqlCmd.ExecuteScalar();
                }
            }
            catch (Exception e)
            {
                _log?.Error(e);
                throw new SQLiteException("Error", e);
            }
        }

        /// <summary>
        /// Creates the same three indexes as CreateTable without IF NOT EXISTS, so it only succeeds
        /// while those index names do not exist yet, which is not the case right after CreateTable.
        /// </summary>
        public void CreateDBIndex()
        {
            StringBuilder idxString = new StringBuilder();
            idxString.Append("CREATE INDEX IDX_indextable_path ON indextable(path collate nocase);");
            idxString.Append("CREATE INDEX IDX_indextable_fileName ON indextable(fileName collate nocase);");
            idxString.Append("CREATE INDEX IDX_indextable_filetype ON indextable(filetype collate nocase);");
            var cmdText = idxString.ToString();
            using (var sqlCmd = _connection.CreateCommand())
            {
                sqlCmd.CommandType = System.Data.CommandType.Text;
                sqlCmd.CommandText = cmdText;
                sqlCmd.ExecuteScalar();
            }
        }
        /// <summary>
        /// Does nothing in memory mode, since closing that connection would discard the in-memory
        /// database. In file mode _connection is set to null, so writes need Open again.
        /// </summary>
        public void Close()
        {
            if (_connection != null && !_useMemDb)
            {
                _connection.Close();
                _connection = null;
            }
        }
        /// <summary>
        /// VACUUM rebuilds the database on the shared connection; SQLite rejects it while a
        /// transaction is open on that connection.
        /// </summary>
        public void Cleanup()
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand("Vacuum", _connection)) { cmd.ExecuteScalar(); }
            }
            catch (Exception e)
            {
                _log?.Error(e);
                throw new SQLiteException("Error", e);
            }
        }
        /// <summary>
        /// Runs any SQL whose rows expose filetype and path, plus fileName for file rows. Only "d"
        /// maps to DIRECTORY; any other type, 'u' included, becomes FILE and needs a non-null
        /// fileName, or the cast throws and the attempt is retried. For example, the row ("docs",
        /// NULL, "d") yields a DIRECTORY Info with Path "docs". There are up to three attempts 50
        /// ms apart, and the last failure is thrown with the command text as its message.
        /// </summary>
        public List<Info> getInfoList(string command)
        {
            for (int tryCounter = 1; tryCounter <= 3; tryCounter++)
            {
                SQLiteConnection conn = null;
                try
                {
                    var listFAI = new List<Info>();
                    conn = _useMemDb ? _connection : CreateAndOpenConnection();
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = command;
                        using (SQLiteDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                Info fai = default(Info);
                                fai.EntryType = ((string)rdr["filetype"]) == "d" ? EntryType.DIRECTORY : EntryType.FILE;
                                fai.Path = (string)rdr["path"];
                                if (fai.EntryType == EntryType.FILE)
                                {
                                    fai.Filename = (string)rdr["fileName"];
                                }
                                listFAI.Add(fai);
                            }
                        }
                    }
                    // The per-call connection is closed in file mode only; in memory mode the
                    // shared connection must stay open.
                    if (!_useMemDb)
                    {
                        conn.Close();
                        conn = null;
                    }
                    return listFAI;
                }
                catch (Exception e)
                {
                    // A connection opened for a failed attempt is closed as well.
                    if (!_useMemDb) conn?.Close();
                    if (tryCounter < 3)
                    {
                        Thread.Sleep(50);
                    }
                    else
                    {
                        _log?.Error(e);
                        throw new Exception(command ?? "empty command", e);
                    }
                }
            }
            throw new Exception(command + " Using MemDb: "+ _useMemDb+ " Connection: " + _connection.ConnectionString);
        }

        /// <summary>
        /// Runs sqlCommand exactly as the single-argument overload does; path does not enter the
        /// query.
        /// </summary>
        public List<Info> getInfoList(string sqlCommand, string path)
        {
            return getInfoList(sqlCommand);
        }
        /// <summary>
        /// The three-argument overload ends here too, so a value passed as fileName is executed as
        /// SQL text.
        /// </summary>
        public List<string> getStringList(string command, string pathToDir)
        {
            return getStringList(command);
        }

        /// <summary>
        /// Directory rows return their path unchanged. File rows return the path joined with
        /// fileName by ZlpPathHelper.Combine, so ("data", "a.txt", "f") gives data joined with
        /// a.txt. Retries wait 100 ms through Wait, against 50 ms in getInfoList.
        /// </summary>
        public List<string> getStringList(string command)
        {
            for (int tryCounter = 1; tryCounter <= 3; tryCounter++)
            {
                SQLiteConnection conn = null;
                try
                {
                    var listFAI = new List<string>();
                    conn = _useMemDb ? _connection : CreateAndOpenConnection();
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = command;
                        using (SQLiteDataReader rdr = ExecuteReader(cmd))
                        {
                            while (rdr.Read())
                            {
                                string fileType = (string)rdr["filetype"];
                                string path = (string)rdr["path"];
                                if (fileType == "d")
                                {
                                    listFAI.Add(path);
                                }
                                else
                                {
                                    var fileName = (string)rdr["fileName"];
                                    var fullPath = ZetaLongPaths.ZlpPathHelper.Combine(path, fileName);
                                    listFAI.Add(fullPath);
                                }
                            }
                        }
                    }
                    if (!_useMemDb)
                    {
                        conn.Close();
                        conn = null;
                    }
                    return listFAI;
                }
                catch (Exception e)
                {
                    // A connection opened for a failed attempt is closed as well.
                    if (!_useMemDb) conn?.Close();
                    if (tryCounter < 3)
                    {
                        Wait();
                    }
                    else
                    {
                        _log?.Error(e);
                        throw new SQLiteException("Database operation failed", e);
                    }
                }
            }
            SQLiteException e2 = new SQLiteException("Database operation failed");
            _log?.Error(e2);
            throw e2;
        }

        public List<string> getStringList(string fileName, string pathToDir, bool subFolder)
        {
            return getStringList(fileName, pathToDir);
        }

        private void Wait()
        {
            Thread.Sleep(100);
        }

        private SQLiteDataReader ExecuteReader(SQLiteCommand cmd)
        {
            return cmd.ExecuteReader();
        }

        /// <summary>
        /// True when ExecuteScalar returns anything other than null, meaning the query produced at
        /// least one row. A first column holding SQL NULL yields DBNull.Value and still counts as
        /// true, and "SELECT count(*) ..." always returns a row, so it is always true. Runs on the
        /// shared connection.
        /// </summary>
        public bool Exists(string command)
        {
            try
            {
                var cmd = _connection.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = command;
                var result = cmd.ExecuteScalar();
                if (result != null) return true;
                return false;
            }
            catch(Exception e)
            {
                _log?.Error(e);
                throw new SQLiteException("Database operation failed", e);
            }
        }

        /// <summary>
        /// Writes directory rows: only the values are used, stored as path with type 'd' and no
        /// fileName, and the keys are ignored. If an insert fails, the transaction is disposed
        /// without Commit, so the whole batch is rolled back. This overload neither changes
        /// _fileEntriesCount nor publishes progress.
        /// </summary>
        public void addIndex(Dictionary<ulong, string> entries)
        {
            lock (this)
            {
                if (_doNotSaveDirectories)
                {
                    return;
                }
                if (entries.Count == 0) { return; }
                try
                {
                    using (SQLiteTransaction transaction = _connection.BeginTransaction())
                    {
                        foreach (var pair in entries)
                        {
                            using (SQLiteCommand cmd = GetInsertCommand(pair))
                            {
                                cmd.ExecuteScalar();
                            }
                        }
                        transaction.Commit();
                    }
                }
                catch (Exception e)
                {
                    _log?.Error(e);
                    throw new SQLiteException("Error", e);
                }
            }
        }
        /// <summary>
        /// Dequeues path and file name pairs in step, taking the row count from fileNames, so
        /// pathes must hold at least that many items. Items already dequeued are not put back if an
        /// insert fails.
        /// </summary>
        public void addIndex(Queue<string> pathes, Queue<string> fileNames)
        {
            lock (this)
            {
                if (pathes.Count == 0 && fileNames.Count == 0) { return; }
                try
                {
                    string tmp = "";
                    int count = fileNames.Count;
                    using (SQLiteTransaction transaction = _connection.BeginTransaction())
                    {
                        // Random.Next excludes its upper bound, so the first interval is 1 to
                        // 1499. Because i % counter == 0 at i = 0, the first row of every batch
                        // reports. After each report a new interval from 1500 to 4999 is drawn,
                        // and the next report falls on the next multiple of that new value. For
                        // example, a report at i = 2000 that draws 1600 makes the next report come
                        // at i = 3200.
                        int counter = r.Next(1, 1500);
                        for (int i = 0; i < count; i++)
                        {
                            var path = pathes.Dequeue(); tmp = path;
                            var fileName = fileNames.Dequeue();
                            using (SQLiteCommand cmd = GetInsertCommand(path, fileName))
                            {
                                cmd.ExecuteScalar();
                                if (i % counter == 0)
                                {
                                    // Reports the rows committed before this batch plus those
                                    // inserted so far in it; with a total of 0 at i = 0 the count
                                    // is 0, so nothing is dispatched.
                                    PublishInfoNumberCount(_fileEntriesCount + i, tmp);
                                    counter = r.Next(1500, 5000);
                                }
                            }
                        }
                        transaction.Commit();
                    }
                    // The total grows only after Commit, so a rolled-back batch is never counted.
                    _fileEntriesCount += count;
                    PublishInfoNumberCount(_fileEntriesCount, tmp);
                }
                catch (Exception e)
                {
                    _log?.Error(e);
                    throw new SQLiteException("Error", e);
                }
            }
        }

        /// <summary>
        /// Values are bound as parameters, so quotes in paths and names need no escaping; the type
        /// is the literal 'f'.
        /// </summary>
        private SQLiteCommand GetInsertCommand(string path, string fileName)
        {
            StringBuilder sbInsertCmd = new StringBuilder("INSERT INTO " + "indextable" + " (path, fileName, filetype) ");
            sbInsertCmd.Append("VALUES(");
            sbInsertCmd.Append("@path");
            sbInsertCmd.Append(",");
            sbInsertCmd.Append("@fileName");
            sbInsertCmd.Append(",'");
            sbInsertCmd.Append("f");
            sbInsertCmd.Append("')");
            string insertCmdText = sbInsertCmd.ToString();
            var cmd = _connection.CreateCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = insertCmdText;
            cmd.Parameters.Add(new SQLiteParameter("@path", path));
            cmd.Parameters.Add(new SQLiteParameter("@fileName", fileName));
            return cmd;
        }

        /// <summary>
        /// Only pair.Value is stored, as path with type 'd'; fileName stays NULL.
        /// </summary>
        private SQLiteCommand GetInsertCommand(KeyValuePair<ulong, string> pair)
        {
            StringBuilder sbInsertCmd = new StringBuilder("INSERT INTO " + "indextable" + " (path, filetype) ");
            sbInsertCmd.Append("VALUES(");
            sbInsertCmd.Append("@path");
            sbInsertCmd.Append(",'");
            sbInsertCmd.Append("d");
            sbInsertCmd.Append("')");
            string insertCmdText = sbInsertCmd.ToString();
            var cmd = _connection.CreateCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = insertCmdText;
            cmd.Parameters.Add(new SQLiteParameter("@path", pair.Value));
            return cmd;
        }
        /// <summary>
        /// Any failure is logged and yields -1 instead of an exception; count(*) comes back as an
        /// Int64.
        /// </summary>
        public long countAll()
        {
            try
            {
                using (SQLiteCommand cmd = _connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT count(*) from indextable";
                    return (long)cmd.ExecuteScalar();
                }
            }
            catch (Exception e)
            {
                _log?.Error(e);
                
            }
            return -1;
        }
        public long countFiles()
        {
            try
            {
                using (SQLiteCommand cmd = _connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // With case_sensitive_like OFF and no wildcard, LIKE 'f' matches 'f' or 'F'.
                    cmd.CommandText = "SELECT count(*) from indextable where filetype like 'f'";
                    return (long)cmd.ExecuteScalar();
                }
            }
            catch (Exception e)
            {
                _log?.Error(e);
                
            }
            return -1;
        }
        public long countDirectories()
        {
            try
            {
                using (SQLiteCommand cmd = _connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT count(*) from indextable where filetype like 'd'";
                    return (long)cmd.ExecuteScalar();
                }
            }
            catch (Exception e)
            {
                _log?.Error(e);
                
            }
            return -1;
        }
        /// <summary>
        /// LIKE '_' matches paths that are exactly one character long, so "C" is returned but "C:\"
        /// is not. Unlike the count methods, failures here are rethrown as SQLiteException.
        /// </summary>
        public List<string> getDrives()
        {
            try
            {
                using (SQLiteCommand cmd = _connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT path FROM indextable where path like '_'";
                    var rdr = cmd.ExecuteReader();
                    var plist = new List<string>();
                    while (rdr.Read())
                    {
                        var path = (string)rdr["path"];
                        plist.Add(path);
                    }
                    return plist;
                 }
            }
            catch (Exception e)
            {
                _log?.Error(e);
                throw new SQLiteException("Database operation failed", e);
            }
        }
        public void Clear()
        {
        }

        /// <summary>
        /// Inserts entries of any type in one transaction and records the path of the last inserted
        /// entry for the progress report. Only FILE entries are added to _fileEntriesCount, after
        /// Commit, and progress is then published once for the batch.
        /// </summary>
        public void addIndex(List<MyContainer> entries)
        {
            lock (this)
            {
                if (entries.Count == 0) { return; }
                string tmp = "";
                try
                {
                    using (SQLiteTransaction transaction = _connection.BeginTransaction())
                    {
                        foreach (var me in entries)
                        {
                            using (SQLiteCommand cmd = GetInsertCommand(me))
                            {
                                cmd.ExecuteScalar();
                                tmp = me.Path;
                            }
                        }
                        transaction.Commit();
                    }

                    long count = entries.Where(element => element.EntryType == EntryType.FILE).Count();
                    try
                    {
                        _fileEntriesCount += (int)count;
                    }
                    catch (Exception x)
                    {
                        _log?.Error(x);
                    }
                    PublishInfoNumberCount(_fileEntriesCount, tmp);
                }
                catch (Exception e)
                {
                    _log?.Error(e);
                    throw new SQLiteException("Creation of index failed", e);
                }
            }
        }
        /// <summary>
        /// Shared insert text; the type character is bound as a third parameter.
        /// </summary>
        private string _insertCommand = "INSERT INTO " + "indextable" + " (path, fileName, filetype) " + "VALUES(@path,@fileName,@handleTypeChar)";
        StringBuilder sb = new StringBuilder("INSERT INTO " + "indextable" + " (path, fileName, filetype) ");

        /// <summary>
        /// DIRECTORY maps to 'd', FILE to 'f', and UNDEFINED or any other value to 'u'. The readers
        /// check only for 'd', so 'u' rows come back as files.
        /// </summary>
        private SQLiteCommand GetInsertCommand(MyContainer fe)
        {
            char handleTypeChar;
            switch (fe.EntryType)
            {
                case EntryType.DIRECTORY:
                    handleTypeChar = 'd';
                    break;
                case EntryType.FILE:
                    handleTypeChar = 'f';
                    break;
                default:
                    handleTypeChar = 'u';
                    break;
            }
            var cmd = _connection.CreateCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = _insertCommand;
            cmd.Parameters.Add(new SQLiteParameter("@path", fe.Path));
            cmd.Parameters.Add(new SQLiteParameter("@fileName", fe.FileName));
            cmd.Parameters.Add(new SQLiteParameter("@handleTypeChar", handleTypeChar.ToString()));
            return cmd;
        }

        /// <summary>
        /// Doubling ' keeps the text inside a single-quoted SQL literal, and [ becomes [[], which
        /// in a SQLite GLOB pattern is a class matching one literal [. For example, it's [a]
        /// becomes it''s [[]a]. Null returns null.
        /// </summary>
        public static string EscapeCharacters(string s)
        {
            if (s != null)
            {
                return s.Replace("'", "''").Replace("[", "[[]");
            }
            return null;
        }
    }

}
