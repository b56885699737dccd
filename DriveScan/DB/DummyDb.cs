/*
 * Keeps scanned paths in two in-memory hash sets, one for directories and one for files, and
 * implements the database interface without any file storage. Each addIndex overload adds paths to
 * the sets and then, if it received anything, raises NumberOfFilesScannedChanged with the combined
 * size of both sets. Open, Close and DiscardResults do nothing, the query methods return empty
 * lists, the count methods return long.MaxValue, and getDrives reports the machine's logical
 * drives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DriveScan.EventArgs;
using DriveScan.Indexer;

namespace DriveScan.DB
{
    public class DummyDb : IDatabase
    {
        private object _synclock;
        private IDictionary<string, Info> _fsInfos;

        public ISet<string> Dirs => _dirs;

        public ISet<string> Files => _files;

        public object Synclock => _synclock;

        public IDictionary<string, Info> FsInfos => _fsInfos;

        public void Open(string dbFile)
        {

        }

        public void OpenOrCreate(string dbFile, string[] drives)
        {

        }

        public void CreateTable()
        {
            _dirs.Clear();
            _files.Clear();
        }

        /// <summary>
        /// Only the dictionary values are stored, all as directories, and the keys are ignored.
        /// Duplicate paths collapse in the set, so the reported total can grow by less than
        /// entries.Count.
        /// </summary>
        public void addIndex(Dictionary<ulong, string> entries)
        {
            foreach (var o in entries)
            {
                _dirs.Add(o.Value);
            }

            if (entries.Count > 0)
            {
                InvokeNumberOfFilesScannedChanged(_dirs.Count + _files.Count);
            }
        }

        public void addIndex(Queue<string> pathes, Queue<string> fileNames)
        {
            // The count is taken before the loop because the loop empties fileNames. Each file
            // name is joined with Path.Combine to the path dequeued in the same step, so pathes
            // needs at least as many items as fileNames.
            var count = fileNames.Count;
            while (fileNames.Count > 0)
            {
                _files.Add(Path.Combine(pathes.Dequeue(), fileNames.Dequeue()));
            }

            if (count > 0)
            {
                InvokeNumberOfFilesScannedChanged(_dirs.Count + _files.Count);
            }
        }

        public void addIndex(List<MyContainer> entries)
        {
            foreach (var o in entries)
            {
                switch (o.EntryType)
                {
                    case EntryType.FILE:
                        _files.Add(o.Path);
                        break;
                    case EntryType.DIRECTORY:
                        _dirs.Add(o.Path);
                        break;
                    // An UNDEFINED entry throws partway through the list, so earlier entries stay
                    // in the sets and no event is raised.
                    case EntryType.UNDEFINED:
                        throw new System.NotImplementedException();
                }
            }

            if (entries.Count > 0)
            {
                InvokeNumberOfFilesScannedChanged(_dirs.Count + _files.Count);
            }
        }

        public void Close()
        {

        }

        public bool Exists(string sqlCommand)
        {
            return false;
        }

        public List<Info> getInfoList(string sqlCommand)
        {
            return new List<Info>();
        }

        public List<Info> getInfoList(string sqlCommand, string path)
        {
            return new List<Info>();
        }

        public List<string> getStringList(string sqlCommand)
        {
            return new List<string>();
        }

        public List<string> getStringList(string fileName, string pathToDir, bool subFolder)
        {
            return new List<string>();
        }

        public long countFiles()
        {
            return long.MaxValue;
        }

        public long countDirectories()
        {
            return long.MaxValue;
        }

        public long countAll()
        {
            return long.MaxValue;
        }

        public List<string> getDrives()
        {
            string[] logicalDrives = Environment.GetLogicalDrives();
            List<string> logicalDrivesList = new List<string>();
            logicalDrivesList.AddRange(logicalDrives);
            
            return logicalDrivesList;
        }

        public event Action<CreatingDatabaseEventArgs> NumberOfFilesScannedChanged;
        public void InvokeNumberOfFilesScannedChanged(long count)
        {
            // The event arguments are built only when someone subscribed, and the current path is
            // always passed as an empty string.
            if (NumberOfFilesScannedChanged != null)
            {
                var args =
                    new CreatingDatabaseEventArgs(this, count, "");
                NumberOfFilesScannedChanged.Invoke(args);
            }
        }

        /// <summary>
        /// Clear only reports a count of zero and the sets keep their contents; CreateTable is what
        /// empties them.
        /// </summary>
        public void Clear()
        {
            InvokeNumberOfFilesScannedChanged(0);
        }

        public void DiscardResults()
        {
        }

        /// <summary>
        /// Both sets are created with the object, so the addIndex overloads and CreateTable can use
        /// them before any Open call.
        /// </summary>
        private ISet<string> _dirs = new HashSet<string>();
        private ISet<string> _files = new HashSet<string>();
    }
}
