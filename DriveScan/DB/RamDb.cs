/*
 * Holds scanned entries in a sorted in-memory map keyed by lowercased path plus file name, with
 * changes made under a lock. The constructor creates the map, and each addIndex overload turns its
 * input into Info records added through AddInfo. Progress is reported as the map's size, both at
 * random intervals from AddInfo and after the queue and list overloads finish. Only loading,
 * clearing and closing are supported; the query, count and drive methods throw
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DriveScan.EventArgs;
using DriveScan.Indexer;

namespace DriveScan.DB
{
    internal class RamDb : IDatabase
    {
        private int _fileEntriesCount;
        private const int INITIAL_CAPACITY = 500000;
        private IDictionary<string, Info> _fsInfos;

        public event Action<CreatingDatabaseEventArgs> NumberOfFilesScannedChanged;
        public void InvokeNumberOfFilesScannedChanged(CreatingDatabaseEventArgs e)
        {
            NumberOfFilesScannedChanged?.Invoke(e);
        }

        public object Synclock => _synclock;

        public IDictionary<string, Info> FsInfos => _fsInfos;

        /// <summary>
        /// Seeded from the current millisecond and used to pick the spacing between progress
        /// events.
        /// </summary>
        private Random r = new Random(DateTime.Now.Millisecond);
        private readonly object _synclock = new object();
        /// <summary>
        /// The map size at which AddInfo next publishes progress; zero means no spacing has been
        /// chosen yet.
        /// </summary>
        private decimal _nextValue;

        public RamDb()
        {
            _fileEntriesCount = 0;
            // The map is created here, so the addIndex overloads can run without an Open call.
            OpenOrCreate("", null);
        }

        public void Open(string dbFile)
        {
            // Open builds a map only after Close has dropped it, so a store that is already open
            // keeps its entries.
            if (_fsInfos == null)
            {
                CreateTable();
            }
        }

        public void OpenOrCreate(string dbFile, string[] drives = null)
        {
            CreateTable();
        }

        public void CreateTable()
        {
            lock (_synclock)
            {
                // A new map replaces the old one and discards all previous entries.
                _fsInfos = new SortedDictionary<string, Info>();
                _fileEntriesCount = 0;
            }
        }

        public void addIndex(Dictionary<ulong, string> entries)
        {
            lock (_synclock)
            {
                // The keys are ignored, and each value becomes a directory entry with an empty
                // file name, so its key is the lowercased path alone. The Select is lazy and runs
                // inside the lock during the foreach.
                var infos = entries.Values.Select(path => new Info
                {
                    EntryType = EntryType.DIRECTORY,
                    Path = path.ToLowerInvariant(),
                    Filename = ""
                });

                foreach (var info in infos)
                {
                    AddInfo(info);
                }
            }
        }

        public void addIndex(Queue<string> paths, Queue<string> fileNames)
        {
            int pathCount = paths.Count;
            string path = "";
            lock (_synclock)
            {
                // The loop runs paths.Count times and dequeues one file name per path, so
                // fileNames needs at least as many items. The last path added goes with the final
                // progress event.
                for (int i = 0; i < pathCount; i++)
                {
                    Info info = new Info
                    {
                        EntryType = EntryType.FILE,
                        Path = paths.Dequeue().ToLowerInvariant(),
                        Filename = fileNames.Dequeue().ToLowerInvariant()
                    };
                    AddInfo(info);
                    path = info.Path;
                }
            }

            PublishInfoNumberCount(_fsInfos.Count, path);
        }

        public void addIndex(List<MyContainer> entries)
        {
            string path = "";
            lock (_synclock)
            {
                foreach (var myContainer in entries)
                {
                    // An entry that fails, for example one with a null path or file name, is
                    // skipped without stopping the batch; UNDEFINED entries are also skipped.
                    try
                    {
                        switch (myContainer.EntryType)
                        {
                            case EntryType.FILE:
                                var infoFile = new Info
                                {
                                    EntryType = EntryType.FILE,
                                    Path = myContainer.Path.ToLowerInvariant(),
                                    Filename = myContainer.FileName.ToLowerInvariant()
                                };
                                // For files only the name is passed on to the progress event; for
                                // directories the path is passed.
                                path = infoFile.Filename;
                                AddInfo(infoFile);
                                break;
                            case EntryType.DIRECTORY:
                                var infoDir = new Info
                                {
                                    EntryType = EntryType.DIRECTORY,
                                    Path = myContainer.Path.ToLowerInvariant(),
                                    Filename = ""
                                };
                                AddInfo(infoDir);
                                path = infoDir.Path;
                                break;
                            case EntryType.UNDEFINED:
                                break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The count is published even for an empty list, with an empty path.
            PublishInfoNumberCount(_fsInfos.Count, path);
        }

        private void AddInfo(Info info)
        {
            // The key joins path and file name with no separator added, and an existing key keeps
            // its first Info.
            string key = info.Path + info.Filename;
            if (!_fsInfos.ContainsKey(key))
            {
                _fsInfos.Add(key, info);
            }

            // The first check sets a gap of 1 to 1499 entries, and after each publish the next gap
            // is 1500 to 4999. With a gap of 700, progress goes out when the map holds 700
            // entries; a new gap of 2000 then fires next at 2000. The check also runs for an entry
            // that was already present, so an unchanged count can be published again.
            if (_nextValue <= 0)
            {
                _nextValue = r.Next(1, 1500);
            }

            if (_fsInfos.Count % _nextValue == 0)
            {
                PublishInfoNumberCount(_fsInfos.Count, key);
                _nextValue = r.Next(1500, 5000);
            }

        }

        private void PublishInfoNumberCount(int count, string currentPath)
        {
            CreatingDatabaseEventArgs args =
                new CreatingDatabaseEventArgs(this, count, currentPath);

            InvokeNumberOfFilesScannedChanged(args);
        }

        public void Close()
        {
            lock (_synclock)
            {
                // After Close the map is gone until Open or CreateTable builds a new one.
                _fsInfos = null;
                _fileEntriesCount = 0;
            }
        }

        public bool Exists(string sqlCommand)
        {
            throw new NotImplementedException();
        }

        public List<Info> getInfoList(string sqlCommand)
        {
            throw new NotImplementedException();
        }

        public List<Info> getInfoList(string sqlCommand, string path)
        {
            throw new NotImplementedException();
        }

        public List<string> getStringList(string sqlCommand)
        {
            throw new NotImplementedException();
        }

        public List<string> getStringList(string fileName, string pathToDir, bool subFolder)
        {
            throw new NotImplementedException();
        }

        public List<string> getStringList(string sqlCommand, string pathToDir)
        {
            throw new NotImplementedException();
        }

        public long countFiles()
        {
            throw new NotImplementedException();
        }

        public long countDirectories()
        {
            throw new NotImplementedException();
        }

        public long countAll()
        {
            throw new NotImplementedException();
        }

        public List<string> getDrives()
        {
            throw new NotImplementedException();
        }

        public void Clear()
        {
            lock (_synclock)
            {
                _fsInfos.Clear();
                _fileEntriesCount = 0;
            }
        }

        public List<string> GetStringList(string fileName, string pathToDir, bool subFolder)
        {
            throw new NotImplementedException();
        }

        public void DiscardResults()
        {
            // Discarding results empties the map but keeps it in place, so new entries can be
            // added.
            Clear();
        }
    }
}
