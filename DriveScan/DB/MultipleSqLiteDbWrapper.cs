/*
 * Splits one scan across several SQLite-backed stores kept in one directory: one store per
 * top-level folder of each scanned drive (at most 100 folders in total), one per drive root, and a
 * "_restdb_" store for every path that matches none of them. OpenOrCreate builds the stores and
 * registers each one under a lowercased name postfix and under its lowercased file path. addIndex
 * turns every path into such a postfix to pick its store, and queries that take a path use the
 * same postfix to pick one store or, failing that, all stores. Progress events from the stores are
 * summed and re-raised as one event. OpenOrCreate must run first, since the other methods only
 * work over the stores it registered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AbLog.Commons.Interfaces;
using DriveScan.EventArgs;
using DriveScan.Indexer;

namespace DriveScan.DB
{
    internal class MultipleSqLiteDbWrapper : IDatabase
    {
        private readonly object _syncLock = new object();

        private readonly bool _useMemoryDatabase;
        private readonly bool _doNotSaveDirectories;

        /// <summary>
        /// Keyed by the lowercased full path of each store's .db3 file. Open, CreateTable, Close,
        /// the counts and the path-less getInfoList iterate this map.
        /// </summary>
        private readonly IDictionary<string, IDatabase> _databasePathToDbFileMapping =
            new Dictionary<string, IDatabase>();

        /// <summary>
        /// Keyed by the lowercased postfix built from a drive root or top-level folder, such as
        /// "c__users-_-_" for C:\Users. Routing in addIndex, Clear, DiscardResults and getDrives
        /// use this map.
        /// </summary>
        private readonly IDictionary<string, IDatabase> _dbFileNamePostfixToDbObjectMapping =
            new Dictionary<string, IDatabase>();

        /// <summary>
        /// Holds the latest cumulative count reported by each store, which
        /// PublishNumberOfFilesChanged sums.
        /// </summary>
        private readonly IDictionary<IDatabase, long> _filesScannedCountMapping = new Dictionary<IDatabase, long>();

        /// <summary>
        /// Receives every entry whose postfix matches no registered store.
        /// </summary>
        private IDatabase _restDatabase;

        /// <summary>
        /// Appended to every postfix, so every folder-derived name ends in this fixed marker.
        /// </summary>
        private const string POSTFIX_END = "-_-_";

        private readonly IAbLog _log;

        private const string DB3_FILE_POSTFIX = ".db3";
        /// <summary>
        /// A store whose .db3 path would be 260 characters or longer is not created, and entries
        /// for that folder then go to the rest store.
        /// </summary>
        private const int MAX_PATH_LENGTH = 260;

        public MultipleSqLiteDbWrapper(IAbLog log, bool useMemoryDatabase, bool doNotSaveDirectories = false)
        {
            _log = log;
            _useMemoryDatabase = useMemoryDatabase;
            _doNotSaveDirectories = doNotSaveDirectories;
        }

        /// <summary>
        /// Each store discards its results first. All three maps are then cleared, so later
        /// addIndex calls route everything to _restDatabase, which stays referenced, while Open,
        /// Close and the counts see no stores.
        /// </summary>
        public void DiscardResults()
        {
            foreach (var o in _dbFileNamePostfixToDbObjectMapping)
            {
                o.Value.DiscardResults();
            }
            _databasePathToDbFileMapping.Clear();
            _dbFileNamePostfixToDbObjectMapping.Clear();
            _filesScannedCountMapping.Clear();
        }

        public object Synclock => _syncLock;

        public IDictionary<string, Info> FsInfos => throw new System.NotImplementedException();

        public void Open(string dbFile)
        {
            // The dbFile argument is not used; each registered store is reopened at the file path
            // it was registered under.
            foreach (var o in _databasePathToDbFileMapping)
            {
                o.Value.Open(o.Key);
            }
        }

        public void OpenOrCreate(string dbFile, string[] drives = null)
        {
            if (drives == null)
                throw new System.ArgumentException("Parameter must no be null", nameof(drives));

            // dbFile names a directory for the .db3 files. It is created if missing; otherwise the
            // .db3 files already in it are deleted before new stores are made.
            string dbFileName = new FileInfo(dbFile).FullName;

            if (!Directory.Exists(dbFileName))
            {
                Directory.CreateDirectory(dbFileName);
            }
            else
            {
                CleanDbPathFromDb3Files(dbFileName);
            }

            // The rest store is created before the drive stores, so once this method returns
            // addIndex always has a fallback target.
            string restDbFileName = GetDbFileName(dbFileName, "_restdb_");
            var restDb = GetDatabaseObject(restDbFileName, "_restdb_");
            restDb.OpenOrCreate(restDbFileName, null);
            _restDatabase = restDb;

            // The counter is shared across all drives, so the first 100 top-level folders found
            // get their own store. Once it passes 100, the inner loop breaks at the first folder
            // of every later drive, while each drive root still gets its own store.
            int i = 0;
            foreach (var drive in drives)
            {
                // A bare letter such as "D" becomes "D:\"; longer strings are used as given.
                string drivePath = drive.Length == 1 ? drive + @":\" : drive;

                foreach (var subDir in Directory.GetDirectories(drivePath))
                {
                    if (i++ >= 100)
                    {
                        break;
                    }
                    
                    // For C:\Users the postfix is "C__Users-_-_", lowercased to "c__users-_-_" on
                    // registration, which matches what GeneratePostfixFromPath builds from any
                    // path below that folder.
                    var postfix = GetPostfix(subDir);
                    var dbFilePathForDir = GetDbFileName(dbFileName, postfix);
                    if (dbFilePathForDir.Length < MAX_PATH_LENGTH)
                    {
                        GetDatabaseObject(dbFilePathForDir, postfix).OpenOrCreate(dbFilePathForDir, null);
                    }
                }

                // The root C:\ gives "C__-_-_", registered as "c__-_-_", which
                // GeneratePostfixFromPath returns for the drive path itself, such as "C:\".
                string postfixOfDrive = GetPostfix(drivePath);
                var dbFilePathForDrive = GetDbFileName(dbFileName, postfixOfDrive);
                if (dbFilePathForDrive.Length < MAX_PATH_LENGTH)
                {
                    GetDatabaseObject(dbFilePathForDrive, postfixOfDrive).OpenOrCreate(dbFilePathForDrive, null);
                }
            }
        }

        /// <summary>
        /// Deletes every .db3 file directly in basePath. A file that cannot be deleted is skipped,
        /// and a failure to list the directory is ignored as well.
        /// </summary>
        private void CleanDbPathFromDb3Files(string basePath)
        {
            try
            {
                foreach (var db3File in Directory.GetFiles(basePath, "*" + DB3_FILE_POSTFIX))
                {
                    try
                    {
                        File.Delete(db3File);
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// returns complete path and file name of file db
        /// </summary>
        /// <param name="baseDirName">path of base folder</param>
        /// <param name="postfix">postfix</param>
        private string GetDbFileName(string baseDirName, string postfix)
        {
            // Spaces and characters not allowed in file names become underscores before the name
            // is built.
            postfix = RemoveInvalidFileNameCharacters(postfix);

            string dbFileName;

            string currentPostfix = postfix;

            // The first candidate is the plain postfix plus ".db3". While that file exists, the
            // current millisecond is appended to the original postfix, so "c__-_-_.db3" may become
            // "c__-_-_437.db3". The 9 ms sleep runs on every pass, including the first.
            do
            {
                dbFileName = Path.Combine(baseDirName, currentPostfix + DB3_FILE_POSTFIX);
                Thread.Sleep(9);
                currentPostfix = postfix + DateTime.Now.Millisecond.ToString();
            } while (File.Exists(dbFileName));

            return dbFileName;
        }


        private string RemoveInvalidFileNameCharacters(string fileName)
        {
            fileName = fileName.Replace(" ", "_");

            foreach (var t in Path.GetInvalidFileNameChars())
            {
                if (fileName.Contains(t))
                {
                    fileName = fileName.Replace(t, '_');
                }
            }

            return fileName;
        }

        private static string GetPostfix(string str)
        {
            // "C:\Users" becomes "C__Users-_-_"; callers lowercase the result before using it as a
            // key.
            return ReplacePathCharacters(str) + POSTFIX_END;
        }

        /// <summary>
        /// returns sqlite database object from dictionary or generates new database and appends it to the class dictionaries
        /// </summary>
        /// <param name="dbFilePath">file path for sqlite db file</param>
        /// <param name="dbNamePostFix">postfix of database object</param>
        private IDatabase GetDatabaseObject(string dbFilePath, string dbNamePostFix)
        {
            // Postfixes are lowercased so that routing ignores case. A new Sqlite store is created
            // unless the path map already holds the postfix as a key.
            dbNamePostFix = dbNamePostFix.ToLowerInvariant();
            var database = _databasePathToDbFileMapping.ContainsKey(dbNamePostFix)
                ? _databasePathToDbFileMapping[dbNamePostFix]
                : CreateNewDatabase();

            string dbFileName;
            try
            {
                // The full path is lowercased as well, and a path that is too long is rethrown
                // with the offending path in the message.
                dbFileName = new FileInfo(dbFilePath).FullName.ToLowerInvariant();
            }
            catch (PathTooLongException e)
            {
                throw new PathTooLongException("Path is too long: " + dbFilePath, e);
            }

            // Each key is added only if it is missing, so a second registration under an existing
            // key leaves the first store in place there.
            if (!_dbFileNamePostfixToDbObjectMapping.ContainsKey(dbNamePostFix))
            {
                _dbFileNamePostfixToDbObjectMapping.Add(dbNamePostFix, database);
            }

            if (!_databasePathToDbFileMapping.ContainsKey(dbFileName))
            {
                _databasePathToDbFileMapping.Add(dbFileName, database);
            }

            return database;
        }

        
        private IDatabase GetDatabaseForDirectoryPath(string path)
        {
            // Any path whose postfix matches no registered drive or top-level folder store goes to
            // the rest store.
            string postfix = GeneratePostfixFromPath(path);

            // return base database if no postfix is set
            if (!_dbFileNamePostfixToDbObjectMapping.ContainsKey(postfix))
            {
                return _restDatabase;
            }

            return _dbFileNamePostfixToDbObjectMapping[postfix];
        }

        private static string GeneratePostfixFromPath(string path)
        {
            // These checks run before slashes are replaced, so the path must already have a
            // character, a colon and a backslash as its first three characters.
            if (string.IsNullOrEmpty(path))
                throw new System.ArgumentException("Parameter must no be null or empty", nameof(path));

            if (path.Length < 3)
                throw new System.ArgumentException("Parameter '" + path + "' must have at least three characters", nameof(path));

            if (path[1] != ':')
                throw new System.ArgumentException("Parameter '" + path + "' must contain ':' at [1]", nameof(path));

            if (path[2] != '\\')
                throw new System.ArgumentException("Parameter '" + path + "' must contain '\\' at [2]", nameof(path));

            // ensure that path has lower case
            path = path.ToLowerInvariant();

            // ensure that path ends with backslash
            if (!path.EndsWith(@"\"))
            {
                // The appended backslash ends the last segment, so IndexOf finds the end of the
                // first folder even when the path stops there.
                path += @"\";
            }

            // replace slashes in case of network drives
            path = path.Replace("/", "\\");

            int firstSubDirSeparatingCharacter = path.IndexOf(@"\", 3, StringComparison.Ordinal);

            return GetPostfix(path.Substring(0, firstSubDirSeparatingCharacter > 3 ? firstSubDirSeparatingCharacter : 3));
        }

        public void CreateTable()
        {
            foreach (var o in _databasePathToDbFileMapping)
            {
                o.Value.CreateTable();
            }
        }

        public void addIndex(Dictionary<ulong, string> entries)
        {
            // The keys are dropped, and each value becomes a directory entry that is routed like
            // any other.
            var myContainerList = entries.Select(keyValuePair => keyValuePair.Value).Select(path => new MyContainer(path, EntryType.DIRECTORY)).ToList();
            addIndex(myContainerList);
        }

        public void addIndex(Queue<string> paths, Queue<string> fileNames)
        {
            var entries = new List<MyContainer>();
            while (fileNames.Count > 0)
            {
                var fileName = fileNames.Dequeue();
                // Each file name is paired with the path dequeued in the same step, so paths needs
                // at least as many items as fileNames. The directory part is normalized before
                // routing.
                var myContainer = new MyContainer(DriveScanner.NormalizeDirectoryPath(paths.Dequeue()), fileName, EntryType.FILE);
                entries.Add(myContainer);
            }

            addIndex(entries);

        }

        public void addIndex(List<MyContainer> entries)
        {
            // Entries are first grouped by target store, and each store then receives one addIndex
            // call with its entries in input order. Because routing runs before any write, a path
            // rejected by GeneratePostfixFromPath throws before any store is written.
            IDictionary<IDatabase, List<MyContainer>> dictionary = new Dictionary<IDatabase, List<MyContainer>>();
            foreach (var myContainer in entries)
            {
                var db = GetDatabaseForDirectoryPath(myContainer.Path);

                if (!dictionary.ContainsKey(db))
                {
                    dictionary.Add(db, new List<MyContainer>());
                }

                dictionary[db].Add(myContainer);
            }

            foreach (var kvPair in dictionary)
            {
                IDatabase db = kvPair.Key;
                List<MyContainer> containers = kvPair.Value;
                db.addIndex(containers);
            }
        }

        public void Close()
        {
            foreach (var o in _databasePathToDbFileMapping)
            {
                o.Value.Close();
            }
        }

        /// <summary>
        /// returns true if at least one file in one of managed database exists
        /// </summary>
        /// <param name="sqlCommand">the sql query string</param>
        /// <param name="queryDirectoryFullPath">path where to query</param>
        public bool Exists(string sqlCommand, string queryDirectoryFullPath)
        {
            // Any stops at the first store that reports true.
            return
                GetDatabasesFromPathName(queryDirectoryFullPath)
                    .Any(db => db.Exists(sqlCommand));
        }

        /// <summary>
        /// returns one exact sqlite database object, if queryDirectoryFullPath directs to an exact folder, or all
        /// database objects if parameter-path is just a drive path e.g. "C"
        /// </summary>
        /// <param name="queryDirectoryFullPath">the path the get actual sqlite database object from</param>
        private IEnumerable<IDatabase> GetDatabasesFromPathName(string queryDirectoryFullPath)
        {
            if (string.IsNullOrEmpty(queryDirectoryFullPath))
                throw new System.ArgumentNullException("queryDirectoryFullPath", @"Parameter is null or empty");

            string postfix = GeneratePostfixFromPath(queryDirectoryFullPath);

            // A registered postfix selects just that store; any other path selects every store in
            // the path map, including the rest store.
            return _dbFileNamePostfixToDbObjectMapping.ContainsKey(postfix)
                ? new List<IDatabase>() {_dbFileNamePostfixToDbObjectMapping[postfix]}
                : _databasePathToDbFileMapping.Values;
        }

        private static string ReplacePathCharacters(string str)
        {
            // Equals signs, semicolons, backslashes, colons and dollar signs become underscores,
            // and forward slashes become backslashes.
            return str.Replace("=", "_").Replace(";", "_").Replace(@"\", "_").Replace(":", "_").Replace("$", "_")
                .Replace("/", @"\");
        }

        public List<Info> getInfoList(string sqlCommand, string queryDirectoryFullPath)
        {
            var databasesFromPathName = GetDatabasesFromPathName(queryDirectoryFullPath);
            
            var results = new List<Info>();
            // Results are concatenated in the order in which the selected stores are enumerated.
            foreach (var db in databasesFromPathName)
            {
                results.AddRange(db.getInfoList(sqlCommand));
            }

            return results;
        }

        public List<string> getStringList(string sqlCommand, string queryDirectoryFullPath)
        {
            // Unlike getInfoList, this method rejects an empty command before any store is chosen.
            if (string.IsNullOrEmpty(sqlCommand))
                throw new System.ArgumentNullException("sqlCommand", @"Parameter is null or empty");

            IEnumerable<IDatabase> dbs = GetDatabasesFromPathName(queryDirectoryFullPath);

            var results = new List<string>();
            foreach (var db in dbs)
            {
                results.AddRange(db.getStringList(sqlCommand));
            }

            return results;
        }

        public long countFiles()
        {
            // The counts are summed over the path map, so they include the rest store.
            return _databasePathToDbFileMapping.Sum(keyValuePair => keyValuePair.Value.countFiles());
        }

        public long countDirectories()
        {
            return _databasePathToDbFileMapping.Sum(keyValuePair => keyValuePair.Value.countDirectories());
        }

        public long countAll()
        {
            return _databasePathToDbFileMapping.Sum(keyValuePair => keyValuePair.Value.countAll());
        }

        public List<string> getDrives()
        {
            var drives = new List<string>();
            // Drives are merged without duplicates, in the order in which they are first seen.
            foreach (var o in _dbFileNamePostfixToDbObjectMapping)
            {
                foreach (var drive in o.Value.getDrives())
                {
                    if (!drives.Contains(drive))
                    {
                        drives.Add(drive);
                    }
                }
            }
            return drives;
        }

        public event Action<CreatingDatabaseEventArgs> NumberOfFilesScannedChanged;

        public void Clear()
        {
            // Only the stores in the postfix map are cleared; the maps themselves keep their
            // entries.
            foreach (var o in _dbFileNamePostfixToDbObjectMapping)
            {
                o.Value.Clear();
            }
        }

        public List<string> GetStringList(string fileName, string pathToDir, bool subFolder)
        {
            throw new System.NotImplementedException();
        }

        private IDatabase CreateNewDatabase()
        {
            // Every store gets the memory and directory flags given to the wrapper and reports
            // progress through PublishNumberOfFilesChanged.
            var db = new Sqlite(_log, _useMemoryDatabase, _doNotSaveDirectories);
            db.NumberOfFilesScannedChanged += PublishNumberOfFilesChanged;
            return db;
        }

        private void PublishNumberOfFilesChanged(CreatingDatabaseEventArgs args)
        {
            // Each store reports a running total, so its latest value replaces the previous one
            // instead of being added to it. If A reports 300 and B reports 200, 500 is published;
            // when A then reports 350, 550 is published.
            if (!_filesScannedCountMapping.ContainsKey(args.Sender))
            {
                _filesScannedCountMapping.Add(args.Sender, 0);
            }

            _filesScannedCountMapping[args.Sender] = args.NumberOfFilesScanned;

            long currentCount = _filesScannedCountMapping.Sum(keyValuePair => keyValuePair.Value);

            // The re-raised event names the wrapper as sender and keeps the path the store is
            // scanning.
            CreatingDatabaseEventArgs newArgs
                    = new CreatingDatabaseEventArgs(this, currentCount, args.PathCurrentlyScanned);

            InvokeNumberOfFilesScannedChanged(newArgs);
        }

        public void InvokeNumberOfFilesScannedChanged(CreatingDatabaseEventArgs e)
        {
            NumberOfFilesScannedChanged?.Invoke(e);
        }

        public bool Exists(string sqlCommand)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Without a path every store is queried.
        /// </summary>
        public List<Info> getInfoList(string sqlCommand)
        {
            // Results are flattened in the order of the path map.
            return _databasePathToDbFileMapping.Values.SelectMany(db => db.getInfoList(sqlCommand)).ToList();
        }

        public List<string> getStringList(string sqlCommand)
        {
            throw new System.NotImplementedException();
        }

        public List<string> getStringList(string sqlCommand, string pathToDir, bool subfolder = false)
        {
            // subfolder has no effect here; the call goes to the two-argument overload, which
            // routes by pathToDir.
            return getStringList(sqlCommand, pathToDir);
        }
    }
}
