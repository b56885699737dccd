/*
 * Contract for the store of scanned drive entries: open or create a database, build its table, add
 * batches of entries given in three shapes, run query text that returns entries, path strings or
 * an existence check, count rows, and report scan progress through an event.
 */
using DriveScan.EventArgs;
using DriveScan.Indexer;
using System.Collections.Generic;

namespace DriveScan.DB
{
    public interface IDatabase
    {
        /// <summary>
        /// Lock object exposed to callers that need to coordinate their own access to the store.
        /// </summary>
        object Synclock { get; }
        IDictionary<string, Info> FsInfos { get; }
        void Open(string dbFile);
        void OpenOrCreate(string dbFile, string[] drives = null);
        void CreateTable();
        void addIndex(Dictionary<ulong, string> entries);
        void addIndex(Queue<string> pathes, Queue<string> fileNames);
        void addIndex(List<MyContainer> entries);
        void Close();
        bool Exists(string sqlCommand);
        List<Info> getInfoList(string sqlCommand);
        List<Info> getInfoList(string sqlCommand, string path);
        List<string> getStringList(string sqlCommand);
        List<string> getStringList(string fileName, string pathToDir, bool subFolder = false);
        long countFiles();
        long countDirectories();
        long countAll();
        List<string> getDrives();
        event System.Action<CreatingDatabaseEventArgs> NumberOfFilesScannedChanged;
        void Clear();
        void DiscardResults(); //if no results need, delete safe results and cleanup
    }
}
