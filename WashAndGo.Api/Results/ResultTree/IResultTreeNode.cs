/*
 * Defines the contract for nodes of a result tree. Each node has an id, a name, a type and child
 * nodes, can be marked as ignored by the cleaner, and reports its clean data size and trace count.
 * Nodes are comparable, can be searched for descendants of a type or a child by name, and can
 * merge in further children. TreeNodeNames holds fixed names for group nodes such as deleted,
 * failed, backup and search entries.
 */
using System;
using System.Collections.Generic;

namespace WashAndGo.Api.Results.ResultTree
{
    public enum ResultTreeNodeType
    {
        APPLICATION,
        FILE,
        DIRECTORY,
        REGISTRY_KEY,
        ROOT_NODE,
        APPLICATION_SETTINGS
    }

    public static class TreeNodeNames
    {
        public const string DELETABLE_REGISTRY_KEYS = "DELETABLE REGISTRY KEYS";
        public const string TEMP_IGNORED_NODE_NAME = "TEMP IGNORED";
        public const string DELETE_SUCCESS_NODE_NAME = "DELETED";
        public const string CHANGE_FILE_CONTENT_SUCCESS_NODE_NAME = "CONTENT CANGED";
        public const string DELETE_FILES_FAILED_NODE_NAME = "DELETING FAILED";
        public const string CHANGE_FILES_FAILED_NODE_NAME = "CHANGING CONTENT FAILED";
        public const string SEARCH_NODE_NAME = "SEARCH";
        public const string ROOT_NODE_NAME = "ROOT";
        public const string BACKUP_SUCCESS_NODE_NAME = "BACKUP SUCCESS";
        public const string BACKUP_FAILED_NODE_NAME = "BACKUP FAIL";
    }

    public interface IResultTreeNode : IComparable<IResultTreeNode>
    {
        long Id { get; }

        string Name { get; }

        Uri Image { get; }

        ResultTreeNodeType TreeNodeType { get; }

        IEnumerable<IResultTreeNode> ChildNodes { get; }

        /// <summary>
        /// This is the only member that implementations must let callers set.
        /// </summary>
        bool IgnoredByCleaner { get; set; }

        bool ChildNodesPartiallyIgnoredByCleaner { get; }

        long CleanDataSize { get; }

        int NameHash { get; }

        IEnumerable<IResultTreeNode> GetAllSubnodesOfType(ResultTreeNodeType subnodeType);

        IResultTreeNode GetChildNodeWithName(string subnodeName);

        void MergeChildNodes(IEnumerable<IResultTreeNode> childNodes);

        string GetDisplayName(bool isGermanLanguage);

        long GetTraces();
    }
}
