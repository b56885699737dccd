/*
 * Describes the result of a cleaning run: whether a backup was created, counts of deleted traces,
 * files and registry keys, freed disk space, and the cleaned application nodes, with or without
 * duplicates. Per-application queries return changed or deleted files, deleted directories and
 * deleted registry keys, and each file, directory or registry node's outcome is read back as a
 * DeleteStatus.
 */
using System.Collections.Generic;

namespace WashAndGo.Api.Results.ResultTree.Protocol
{
    public enum DeleteStatus
    {
        DELETE_SUCCESS,
        MARKED_TO_BE_DELETED_AT_SYSTEM_START,
        NOT_DELETED,
        UNDEFINED,
        BACKUP_FAILED,
        CHANGED_FAILED,
        CHANGED_SUCCESS,
        IGNORED
    }

    public interface ICleaningProtocol
    {
        bool IsBackupCreated { get; }

        long DeletedRegistryKeysCount { get; }

        long DeletedTracesCount { get; }

        long DeletedFilesCount { get; }

        long DiskSpaceFreed { get; }

        IEnumerable<IResultTreeNode> CleanedApplications { get; }

        IEnumerable<IResultTreeNode> CleanedApplicationsWithoutDuplicates { get; }

        IEnumerable<IResultTreeNode> GetChangedFilesForApplication(IResultTreeNode applicationsResultTreeNode);

        IEnumerable<IResultTreeNode> GetDeletedFilesForApplication(IResultTreeNode applicationsResultTreeNode);

        IEnumerable<IResultTreeNode> GetDeletedDirectoriesForApplication(IResultTreeNode applicationsResultTreeNode);

        IEnumerable<IResultTreeNode> GetDeletedRegistryKeysForApplication(IResultTreeNode applicationsResultTreeNode);

        DeleteStatus GetDeleteStatus(IResultTreeNode fileDirOrRegResultTreeNode);
    }
}
