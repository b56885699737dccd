using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace WashAndGo.Api.Results.ResultTree.Protocol
{
    /// <summary>
    /// The outcome of a cleaning run, read from the result tree after deletion (ROOT, then one
    /// group per outcome, then applications, then files, folders and registry entries).
    /// </summary>
    internal class CleaningProtocol : ICleaningProtocol
    {
        /// <summary>
        /// Groups whose names are missing here are skipped entirely, so their nodes report
        /// UNDEFINED. Two groups map to DELETE_SUCCESS and count together in the Deleted totals.
        /// </summary>
        private static readonly Dictionary<string, DeleteStatus> GroupStatus = new Dictionary<string, DeleteStatus>
        {
            { TreeNodeNames.DELETE_SUCCESS_NODE_NAME, DeleteStatus.DELETE_SUCCESS },
            { TreeNodeNames.DELETABLE_REGISTRY_KEYS, DeleteStatus.DELETE_SUCCESS },
            { TreeNodeNames.CHANGE_FILE_CONTENT_SUCCESS_NODE_NAME, DeleteStatus.CHANGED_SUCCESS },
            { TreeNodeNames.DELETE_FILES_FAILED_NODE_NAME, DeleteStatus.NOT_DELETED },
            { TreeNodeNames.CHANGE_FILES_FAILED_NODE_NAME, DeleteStatus.CHANGED_FAILED },
            { TreeNodeNames.BACKUP_FAILED_NODE_NAME, DeleteStatus.BACKUP_FAILED },
            { TreeNodeNames.TEMP_IGNORED_NODE_NAME, DeleteStatus.IGNORED },
        };

        /// <summary>
        /// Tree nodes compare by pattern id, so several files of one pattern are equal: statuses
        /// are kept per node instance.
        /// </summary>
        private readonly Dictionary<IResultTreeNode, DeleteStatus> _status = new Dictionary<IResultTreeNode, DeleteStatus>(new InstanceComparer());

        private readonly List<IResultTreeNode> _applications = new List<IResultTreeNode>();

        public CleaningProtocol(IResultTreeNode root, bool isBackupCreated)
        {
            IsBackupCreated = isBackupCreated;
            foreach (var group in root.ChildNodes.Where(group => GroupStatus.ContainsKey(group.Name)))
            {
                var status = GroupStatus[group.Name];
                foreach (var application in group.ChildNodes)
                {
                    // Ignored applications are not listed as cleaned, but their nodes still
                    // receive IGNORED, so GetDeleteStatus can tell them apart from unknown nodes.
                    if (status != DeleteStatus.IGNORED)
                    {
                        _applications.Add(application);
                    }

                    // Only direct children of an application get a status; deeper nodes returned
                    // by GetNodes report UNDEFINED.
                    foreach (var node in application.ChildNodes)
                    {
                        // A node found under two groups keeps the status of the later group,
                        // because this assignment overwrites.
                        _status[node] = status;
                    }
                }
            }
        }

        public bool IsBackupCreated { get; }

        public long DeletedRegistryKeysCount => Deleted(ResultTreeNodeType.REGISTRY_KEY).Count();

        /// <summary>
        /// Sums traces over successful nodes of every type, not files alone.
        /// </summary>
        public long DeletedTracesCount => Deleted(null).Sum(node => node.GetTraces());

        public long DeletedFilesCount => Deleted(ResultTreeNodeType.FILE).Count();

        /// <summary>
        /// Only FILE nodes count toward freed space; directory and registry node sizes are left
        /// out.
        /// </summary>
        public long DiskSpaceFreed => Deleted(ResultTreeNodeType.FILE).Sum(node => node.CleanDataSize);

        public IEnumerable<IResultTreeNode> CleanedApplications => _applications;

        /// <summary>
        /// One application can sit under several groups; this keeps the first node per name, in
        /// group order.
        /// </summary>
        public IEnumerable<IResultTreeNode> CleanedApplicationsWithoutDuplicates => _applications.GroupBy(application => application.Name).Select(group => group.First());

        public IEnumerable<IResultTreeNode> GetChangedFilesForApplication(IResultTreeNode applicationsResultTreeNode) =>
            GetNodes(applicationsResultTreeNode, ResultTreeNodeType.APPLICATION_SETTINGS);

        public IEnumerable<IResultTreeNode> GetDeletedFilesForApplication(IResultTreeNode applicationsResultTreeNode) =>
            GetNodes(applicationsResultTreeNode, ResultTreeNodeType.FILE);

        public IEnumerable<IResultTreeNode> GetDeletedDirectoriesForApplication(IResultTreeNode applicationsResultTreeNode) =>
            GetNodes(applicationsResultTreeNode, ResultTreeNodeType.DIRECTORY);

        public IEnumerable<IResultTreeNode> GetDeletedRegistryKeysForApplication(IResultTreeNode applicationsResultTreeNode) =>
            GetNodes(applicationsResultTreeNode, ResultTreeNodeType.REGISTRY_KEY);

        public DeleteStatus GetDeleteStatus(IResultTreeNode fileDirOrRegResultTreeNode) =>
            _status.TryGetValue(fileDirOrRegResultTreeNode, out var status) ? status : DeleteStatus.UNDEFINED;

        /// <summary>
        /// The nodes of one type under every group's node of the application.
        /// </summary>
        private IEnumerable<IResultTreeNode> GetNodes(IResultTreeNode application, ResultTreeNodeType type) =>
            _applications.Where(node => node.Name == application.Name).SelectMany(node => node.GetAllSubnodesOfType(type));

        /// <summary>
        /// A null type matches any node type.
        /// </summary>
        private IEnumerable<IResultTreeNode> Deleted(ResultTreeNodeType? type) =>
            _status.Where(pair => pair.Value == DeleteStatus.DELETE_SUCCESS && (type == null || pair.Key.TreeNodeType == type)).Select(pair => pair.Key);

        private class InstanceComparer : IEqualityComparer<IResultTreeNode>
        {
            public bool Equals(IResultTreeNode x, IResultTreeNode y) => ReferenceEquals(x, y);

            public int GetHashCode(IResultTreeNode obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
