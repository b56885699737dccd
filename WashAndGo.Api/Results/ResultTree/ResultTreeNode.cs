/*
 * Represents one node of a cleaning-result tree: a root or group heading, an application category,
 * or a single file, file-content, directory or registry state. The node's kind is derived once
 * from the state's runtime type or from the presence of a category pattern. That kind decides the
 * Id used for equality and which sizes count toward CleanDataSize. Sizes and trace counts are
 * summed recursively over ChildNodes. The ignored flag is not stored in the node but read from and
 * written to the shared ResultBlacklistManager, keyed by the node's state or category pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AbLog.Commons.Interfaces;
using ChuckCore.Model;
using ChuckCore.Model.Patterns;
using WashAndGo.Api.Results.Blacklist;

namespace WashAndGo.Api.Results.ResultTree {
    public class ResultTreeNode : IResultTreeNode, IComparable<IResultTreeNode> {
        private readonly AbstractState _stateFromCheck;
        private readonly CCategoryPattern _categoryPattern;
        private readonly IAbLog _log;
        private string _name;
        private int _nameHash;
        private readonly object _cleanDataSizeLock = new object();
        /// <summary>
        /// long.MinValue marks the size as not yet computed; any value of zero or more is a cached
        /// result.
        /// </summary>
        private long _cachedDataSize = long.MinValue;

        internal ResultTreeNode(
            IAbLog log,
            string name,
            IEnumerable<IResultTreeNode> childNodes,
            bool ignoredByCleaner,
            AbstractState stateFromCheck,
            CCategoryPattern categoryPattern = null,
            Uri imageUri = null
        ) {
            _log = log;
            // An empty name is rejected as well as null, since Name and its hash feed display,
            // merging and file equality.
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
            Name = name;
            ChildNodes = childNodes;
            Image = imageUri ?? WgoResultsToTreeConverter.GenerateImageUri(_log, "VisualBasic.ico");
            SetTreeNodeType(stateFromCheck, categoryPattern);
            _stateFromCheck = stateFromCheck;
            _categoryPattern = categoryPattern;
            // Assigning this writes the flag to the blacklist manager, so building a node changes
            // shared blacklist state; it must come after _stateFromCheck and _categoryPattern are
            // set because the setter reads them.
            IgnoredByCleaner = ignoredByCleaner;
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins; a node with neither a known state
        /// type nor a category pattern becomes ROOT_NODE, which is how the headings built with a
        /// null state get their type.
        /// </summary>
        private void SetTreeNodeType(AbstractState stateFromCheck, CCategoryPattern categoryPattern = null) {
            if (stateFromCheck is FileState) {
                TreeNodeType = ResultTreeNodeType.FILE;
                return;
            }


            if (stateFromCheck is FileContentState) {
                TreeNodeType = ResultTreeNodeType.APPLICATION_SETTINGS;
                return;
            }


            if (stateFromCheck is DirectoryState) {
                TreeNodeType = ResultTreeNodeType.DIRECTORY;
                return;
            }


            if (stateFromCheck is RegistryKeyState) {
                TreeNodeType = ResultTreeNodeType.REGISTRY_KEY;
                return;
            }


            if (categoryPattern != null) {
                TreeNodeType = ResultTreeNodeType.APPLICATION;
                return;
            }


            TreeNodeType = ResultTreeNodeType.ROOT_NODE;
        }


        /// <summary>
        /// Application nodes are identified by their category pattern, every other kind by the
        /// pattern of its checked state.
        /// </summary>
        public long Id => TreeNodeType != ResultTreeNodeType.APPLICATION ? _stateFromCheck.Pattern.Id : _categoryPattern.Id;

        public string Name {
            get => _name;
            private set {
                _name = value;
                _nameHash = value.GetHashCode();
            }
        }

        public Uri Image { get; private set; }

        public ResultTreeNodeType TreeNodeType { get; private set; }

        public IEnumerable<IResultTreeNode> ChildNodes { get; private set; }

        /// <summary>
        /// With a state the flag belongs to that state, otherwise to the category pattern; setting
        /// it on a node with neither changes nothing.
        /// </summary>
        public bool IgnoredByCleaner {
            get {
                return _stateFromCheck != null
                    ? ResultBlacklistManager.Instance(_log).IsStateBlacklisted(_stateFromCheck)
                    : ResultBlacklistManager.Instance(_log).IsPatternBlacklisted(_categoryPattern);
            }
            set {
                if (_stateFromCheck != null) {
                    ResultBlacklistManager.Instance(_log).SetStateIsBlacklisted(_stateFromCheck, value);
                }
                else if (_categoryPattern != null) {
                    ResultBlacklistManager.Instance(_log).SetPatternBlacklisted(_categoryPattern, value);
                }
            }
        }

        /// <summary>
        /// True only for a mixed picture: some child is ignored or has ignored descendants, while
        /// some child is not ignored. Example: children A (ignored) and B (not) give true; A and B
        /// both ignored give false; no children give false.
        /// </summary>
        public bool ChildNodesPartiallyIgnoredByCleaner {
            get {
                return (ChildNodes.Any(childNode => childNode.ChildNodesPartiallyIgnoredByCleaner) ||
                        ChildNodes.Any(childNode => childNode.IgnoredByCleaner)) && ChildNodes.Any(
                    childNode => !childNode.IgnoredByCleaner);
            }
        }

        /// <summary>
        /// The first read computes the sum recursively and caches it; the lock keeps concurrent
        /// first reads from racing on the cache field.
        /// </summary>
        public long CleanDataSize {
            get {
                lock (_cleanDataSizeLock) {
                    return _cachedDataSize >= 0 ? _cachedDataSize : GetCleanDataSize();
                }
            }
        }

        public int NameHash => _nameHash;

        /// <summary>
        /// Adds the children's sizes to this node's own size, which only file and file-content
        /// nodes carry. Example: an application with two files of 100 and 250 bytes reports 350.
        /// </summary>
        private long GetCleanDataSize() {
            long dataSize = ChildNodes.Sum(childNode => childNode.CleanDataSize);
            if (TreeNodeType == ResultTreeNodeType.FILE && _stateFromCheck is FileState fileState) {
                dataSize += fileState.Size;
            }


            if (TreeNodeType == ResultTreeNodeType.APPLICATION_SETTINGS &&
                _stateFromCheck is FileContentState fileContentState) {
                dataSize += fileContentState.Size;
            }


            _cachedDataSize = dataSize;
            return _cachedDataSize;
        }

        public IEnumerable<IResultTreeNode> GetAllSubnodesOfType(ResultTreeNodeType subnodeType) {
            return ChildNodes.Where(element => element.TreeNodeType == subnodeType).ToList();
        }

        public IResultTreeNode GetChildNodeWithName(string subnodeName) {
            return ChildNodes.FirstOrDefault(childNode => childNode.Name.Equals(subnodeName));
        }

        /// <summary>
        /// A null child list becomes a copy of the given nodes. Otherwise an incoming node is added
        /// only if no existing child equals it and none shares its Name, so the first node with a
        /// name wins.
        /// </summary>
        public void MergeChildNodes(IEnumerable<IResultTreeNode> childNodes) {
            if (ChildNodes == null) {
                CreateNewChildNodesSet(childNodes);
                return;
            }


            var newChildNodes = ChildNodes.ToList();
            foreach (var childNode in childNodes) {
                if (!newChildNodes.Contains(childNode)) {
                    if (!newChildNodes.Any(i => i.Name.Equals(childNode.Name))) {
                        newChildNodes.Add(childNode);
                    }
                }
            }


            ChildNodes = newChildNodes;
        }

        public string GetDisplayName(bool isGermanLanguage) {
            return ParseWgoApplicationTreeNodeName(Name, isGermanLanguage);
        }


        /// <summary>
        /// Counts this node's own countable entries, taken only from file-content, file and
        /// registry-key states, plus the traces of all descendants.
        /// </summary>
        public long GetTraces() {
            long numberOfTraces = 0;

            
            if (_stateFromCheck != null) {
                if (_stateFromCheck is FileContentState) {
                    numberOfTraces += (_stateFromCheck as FileContentState).NumberOfCountableEntries;
                }
                else if (_stateFromCheck is FileState) {
                    numberOfTraces += (_stateFromCheck as FileState).NumberOfCountableEntries;
                }
                else if (_stateFromCheck is RegistryKeyState) {
                    numberOfTraces += (_stateFromCheck as RegistryKeyState).NumberOfCountableEntries;
                }
            }

            numberOfTraces += ChildNodes.Sum(childNode => childNode.GetTraces());

            return numberOfTraces;
        }


        private void CreateNewChildNodesSet(IEnumerable<IResultTreeNode> childNodes) {
            ChildNodes = childNodes.ToList();
        }

        internal void AddHiddenParallelNode(IResultTreeNode node) { }

        /// <summary>
        /// Orders by Name with culture-sensitive string.Compare; the result-tree builder sorts
        /// application nodes through this.
        /// </summary>
        public int CompareTo(IResultTreeNode other) {
            return string.Compare(Name, other.Name);
        }

        /// <summary>
        /// File nodes must match on both Id and NameHash, since different files can share one file
        /// pattern Id; other kinds match on Id alone. GetHashCode uses only Id, so nodes equal here
        /// hash alike.
        /// </summary>
        public override bool Equals(object obj) {
            if (!(obj is IResultTreeNode node)) return base.Equals(obj);

            if (TreeNodeType == ResultTreeNodeType.FILE) {
                return node.Id == Id && NameHash == node.NameHash;
            }

            return node.Id == Id;
        }

        public override int GetHashCode() {
            return Id.GetHashCode();
        }

        /// <summary>
        /// Splits on '/' and keeps the first part for German, or otherwise joins the remaining
        /// parts without a separator, then trims. Example: "Editor DE/Editor EN" gives "Editor DE"
        /// or "Editor EN"; "a/b/c" in English gives "bc". Input that is shorter than three
        /// characters, has no slash, or has fewer than two non-empty parts is returned unchanged.
        /// </summary>
        public static string ParseWgoApplicationTreeNodeName(string s, bool isGermanLanguage) {
            if (s == null || s.Length < 3 || !s.Contains("/")) return s;
            var splitted = s.Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries);
            if (splitted.Length < 2) return s;
            var stringBuilder = new StringBuilder();
            if (isGermanLanguage) {
                stringBuilder.Append(splitted[0]);
            }
            else {
                for (var i = 1; i < splitted.Length; i++) {
                    stringBuilder.Append(splitted[i]);
                }
            }


            return stringBuilder.ToString().Trim();
        }
    }
}
