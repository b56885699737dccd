/*
 * Callback signatures for backup, restore, delete, size and indexing work; most pass a Status code
 * with a message and sometimes a percentage, while DeleteFinished and GetSizeFinished pass back a
 * List<Info>.
 */
using System.Collections.Generic;

namespace DriveScan
{
    public delegate void BackupFinished(Status status, string message);
    public delegate void CreateIndexFinish(Status status, string message);
    public delegate void DeleteFinished(List<Info> info);
    public delegate void GetBackupStatus(Status status, string message, int percent);
    public delegate void GetDeleteStatus(Status status, string message, int progress);
    public delegate void GetIndexingStatus(Status status, string message);
    public delegate void GetRestoreStatus(Status status, string message);
    public delegate void GetSizeFinished(List<Info> info);
    /// <summary>
    /// Takes the percentage before the message, the reverse of GetBackupStatus.
    /// </summary>
    public delegate void GetSizeStatus(Status status, int percent, string message);
    public delegate void RestoreFinished(Status status, string message);
}
