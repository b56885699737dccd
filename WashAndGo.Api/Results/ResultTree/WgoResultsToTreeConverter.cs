/*
 * Turns the results of a cleaning run into a tree of IResultTreeNode whose shape depends on the
 * stage: after search, after backup or after delete. Each stage's builder asks for named result
 * groups. For each group, the file, file-content and registry-key states are collected in parallel
 * into a map from application category to states. Every category becomes an application node whose
 * children are one leaf per distinct state name. Group nodes are then hung under headings and a
 * single root, and the tree is built on first access to Tree and cached from then on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AbLog.Commons.Interfaces;
using ChuckCore.Model;
using ChuckCore.Model.Patterns;
using ChuckCore.Model.Results;
using WashAndGo.Api.Results.Blacklist;

namespace WashAndGo.Api.Results.ResultTree {
    internal class WgoResultsToTreeConverter {
        private readonly IAbLog _log;
        private readonly WgoResults _wgoResults;
        /// <summary>
        /// Built lazily by Tree and kept, so later changes to the results do not alter an already
        /// built tree.
        /// </summary>
        private IResultTreeNode _cachedTree;
        private readonly object _treeLock = new object();

        private readonly ResultTreeType _resultTreeType;

        /// <summary>
        /// Category Ids to show under the temporarily ignored heading after delete; defaults to an
        /// empty list.
        /// </summary>
        private readonly IEnumerable<long> _temporaryBlacklistedIds;

        /// <summary>
        /// When false, the deletable registry group is replaced by an empty set in both the search
        /// and the delete tree.
        /// </summary>
        private readonly bool _cleanRegistry;

        internal enum ResultTreeType {
            AFTER_SEARCH,
            AFTER_BACKUP,
            AFTER_DELETE
        }


        internal WgoResultsToTreeConverter(
            IAbLog log,
            WgoResults wgoResults,
            ResultTreeType resultTreeType,
            IEnumerable<long> temporaryBlacklistedIds = null,
            bool cleanRegistry = true
        ) {
            _log = log;
            _wgoResults = wgoResults;
            _resultTreeType = resultTreeType;
            _temporaryBlacklistedIds = temporaryBlacklistedIds ?? new List<long>();
            _cleanRegistry = cleanRegistry;
        }

        /// <summary>
        /// The lock makes concurrent first reads build the tree once; every later read returns the
        /// same instance.
        /// </summary>
        public IResultTreeNode Tree {
            get {
                lock (_treeLock) {
                    var tree = _cachedTree;
                    if (tree != null) {
                        return tree;
                    }


                    return _cachedTree = GenerateTree(_resultTreeType);
                }
            }
        }

        private IResultTreeNode GenerateTree(ResultTreeType step) {
            switch (step) {
                case ResultTreeType.AFTER_SEARCH: return GenerateTreeAfterSearch();
                case ResultTreeType.AFTER_BACKUP: return GenerateTreeAfterBackup();
                case ResultTreeType.AFTER_DELETE: return GenerateTreeAfterDelete();
                default:
                    throw new ArgumentOutOfRangeException(nameof(step));
            }
        }

        /// <summary>
        /// Builds seven headings under the root in a fixed order. The temporarily ignored heading
        /// takes only those ignored-group category nodes whose Id, the category pattern Id, is in
        /// _temporaryBlacklistedIds.
        /// </summary>
        private IResultTreeNode GenerateTreeAfterDelete() {
            IEnumerable<IResultTreeNode> deletedNodes = GetCategoryNodesAndStatesForGroup(ResultFunctions.SUCCESS_GROUP_NAME);
            IEnumerable<IResultTreeNode> contentNodes = GetCategoryNodesAndStatesForGroup(ResultFunctions.FILES_WITH_CHANGED_CONTENT_GROUP_NAME);
            IEnumerable<IResultTreeNode> backupFailNodes = GetCategoryNodesAndStatesForGroup(ResultFunctions.BACKUP_FAIL_GROUP_NAME);
            IEnumerable<IResultTreeNode> deleteFailNode = GetCategoryNodesAndStatesForGroup(ResultFunctions.DELETE_FAIL_GROUP_NAME);
            IEnumerable<IResultTreeNode> notChangedContentNodes = GetCategoryNodesAndStatesForGroup(ResultFunctions.CHANGE_CONTENT_FAIL_GROUP_NAME);
            IEnumerable<IResultTreeNode> deletableRegKeyNodes = _cleanRegistry ? GetCategoryNodesAndStatesForGroup(ResultFunctions.DELETABLE_REG_GROUP_NAME) : new HashSet<ResultTreeNode>();
            IEnumerable<IResultTreeNode> tempBlacklistedNodes = GetCategoryNodesAndStatesForGroup(ResultFunctions.IGNORED_GROUP_NAME).Where(element => _temporaryBlacklistedIds.Contains(element.Id));

            IResultTreeNode deletableRegKeyRoot = new ResultTreeNode(_log, TreeNodeNames.DELETABLE_REGISTRY_KEYS, deletableRegKeyNodes, false, null);
            IResultTreeNode deletedRoot = new ResultTreeNode(_log, TreeNodeNames.DELETE_SUCCESS_NODE_NAME, deletedNodes, false, null);
            IResultTreeNode changedContentRoot = new ResultTreeNode(_log, TreeNodeNames.CHANGE_FILE_CONTENT_SUCCESS_NODE_NAME, contentNodes, false, null);
            IResultTreeNode tempBlacklistedRoot = new ResultTreeNode(_log, TreeNodeNames.TEMP_IGNORED_NODE_NAME, tempBlacklistedNodes, false, null);
            IResultTreeNode backupFailRoot = new ResultTreeNode(_log, TreeNodeNames.BACKUP_FAILED_NODE_NAME, backupFailNodes, false, null);
            IResultTreeNode deleteFailedRoot = new ResultTreeNode(_log, TreeNodeNames.DELETE_FILES_FAILED_NODE_NAME, deleteFailNode, false, null);
            IResultTreeNode changeContentNodeRoot = new ResultTreeNode(_log, TreeNodeNames.CHANGE_FILES_FAILED_NODE_NAME, notChangedContentNodes, false, null);

            
            
            var root = new ResultTreeNode(_log, TreeNodeNames.ROOT_NODE_NAME, new List<IResultTreeNode> {deletedRoot, changedContentRoot, backupFailRoot, deleteFailedRoot, changeContentNodeRoot, tempBlacklistedRoot, deletableRegKeyRoot}, false, null);
            return root;
        }


        /// <summary>
        /// Two headings: successful backups drawn from the change-file-content group, and failures
        /// from the backup-fail group.
        /// </summary>
        private IResultTreeNode GenerateTreeAfterBackup() {
            IEnumerable<IResultTreeNode> backupNodes = GetCategoryNodesAndStatesForGroup(ResultFunctions.CHANGE_FILE_CONTENT_GROUP_NAME);
            IEnumerable<IResultTreeNode> backupFailNodes = GetCategoryNodesAndStatesForGroup(ResultFunctions.BACKUP_FAIL_GROUP_NAME);
            IResultTreeNode backupRoot = new ResultTreeNode(_log, TreeNodeNames.BACKUP_SUCCESS_NODE_NAME, backupNodes, false, null);
            IResultTreeNode backupFailRoot = new ResultTreeNode(_log, TreeNodeNames.BACKUP_FAILED_NODE_NAME, backupFailNodes, false, null);


            var root = new ResultTreeNode(_log, TreeNodeNames.ROOT_NODE_NAME, new List<IResultTreeNode> {backupRoot, backupFailRoot}, false, null);
            return root;
        }


        /// <summary>
        /// All four groups feed one flat list in which the same category can appear once per group.
        /// </summary>
        private IResultTreeNode GenerateTreeAfterSearch() {
            IEnumerable<IResultTreeNode> backupNodes = GetCategoryNodesAndStatesForGroup(ResultFunctions.BACKUP_GROUP_NAME);
            IEnumerable<IResultTreeNode> deleteNodes = GetCategoryNodesAndStatesForGroup(ResultFunctions.DELETE_GROUP_NAME);
            IEnumerable<IResultTreeNode> deletableRegKeyNodes = _cleanRegistry ? GetCategoryNodesAndStatesForGroup(ResultFunctions.DELETABLE_REG_GROUP_NAME) : new HashSet<ResultTreeNode>();
            IEnumerable<IResultTreeNode> changeFileContentNodes = GetCategoryNodesAndStatesForGroup(ResultFunctions.CHANGE_FILE_CONTENT_GROUP_NAME);
            var allSubNodes = new List<IResultTreeNode>();
            allSubNodes.AddRange(backupNodes);
            allSubNodes.AddRange(deleteNodes);
            allSubNodes.AddRange(deletableRegKeyNodes);
            allSubNodes.AddRange(changeFileContentNodes);

            var mergedSubNodes = new List<IResultTreeNode>();
            ISet<string> alreadyMergedString = new HashSet<string>();
            // The first node with a given name absorbs the children of every later node with that
            // name through MergeChildNodes, and the later ones are skipped. Example: category X in
            // both the backup and delete groups yields one X node holding its backup children plus
            // those delete children whose names are new.
            for (var i = 0; i < allSubNodes.Count; i++) {
                var node = allSubNodes[i];
                var name = node.Name;
                if (alreadyMergedString.Contains(name)) continue;


                for (var j = i + 1; j < allSubNodes.Count; j++) {
                    var nextNode = allSubNodes[j];
                    if (nextNode.Name.Equals(name)) {
                        node.MergeChildNodes(nextNode.ChildNodes);
                    }
                }


                alreadyMergedString.Add(name);
                mergedSubNodes.Add(node);
            }


            // Ordering comes from the nodes' own comparison; ResultTreeNode compares by Name.
            mergedSubNodes.Sort();
            IResultTreeNode searchRoot = new ResultTreeNode(_log, TreeNodeNames.SEARCH_NODE_NAME, mergedSubNodes, false, null);


            var root = new ResultTreeNode(_log, TreeNodeNames.ROOT_NODE_NAME, new List<IResultTreeNode> {searchRoot}, false, null);
            return root;
        }




        /// <summary>
        /// Returns one application node per category found in the group, or an empty list if the
        /// results are null or hold nothing for it.
        /// </summary>
        private IEnumerable<IResultTreeNode> GetCategoryNodesAndStatesForGroup(string groupName) {
            var fileStateOfGroup = _wgoResults?.GetFileStates(groupName);
            var contentStateOfGroup = _wgoResults?.GetFileContentStates(groupName);
            var registryKeyStateOfGroup = _wgoResults?.GetRegistryStates(groupName);

            // A file whose content is changed appears both as a file state and as a file-content
            // state; removing the file state keeps it from being listed twice.
            if (contentStateOfGroup != null && contentStateOfGroup.Count > 0 &&
                fileStateOfGroup != null && fileStateOfGroup.Count>0) {
                foreach (var fileState in contentStateOfGroup
                    .Select(contentState => contentState.FileState).ToList()) {
                    if (fileState != null) fileStateOfGroup.Remove(fileState);
                }
            }

            // Filled from up to 16 worker threads; AddToMapping serialises access with a lock
            // because Dictionary is not thread-safe.
            var categoryToStatesMapping = new Dictionary<CCategoryPattern, ISet<AbstractState>>();
            var parallelOptions = new ParallelOptions {MaxDegreeOfParallelism = 16};
            // A file state is mapped under the category of every parent directory pattern of its
            // file pattern, so one file can show up under several applications.
            if (fileStateOfGroup != null && fileStateOfGroup.Count > 0) {
                Parallel.ForEach(fileStateOfGroup, parallelOptions, fileState => {
                        if (fileState != null)
                            AddMappingForFileState(fileState, categoryToStatesMapping);
                    });
            }


            if (contentStateOfGroup != null && contentStateOfGroup.Count > 0) {
                Parallel.ForEach(contentStateOfGroup, parallelOptions, contentState => {
                        if (contentState != null) {
                            AddMappingForFileContentState(contentState, categoryToStatesMapping);
                        }
                    });
            }


            // A registry key maps to the single category of its own pattern.
            if (registryKeyStateOfGroup != null && registryKeyStateOfGroup.Count > 0) {
                Parallel.ForEach(registryKeyStateOfGroup, parallelOptions, registryKeyState => {
                        if (registryKeyState != null) {
                            AddToMapping(registryKeyState.RegistryKeyPattern.Category, registryKeyState,
                                categoryToStatesMapping);
                        }
                    });
            }


            // Reads each category's ignored flag from the blacklist; passing it to the node
            // constructor writes the same value back. A category whose image yields no URI falls
            // back to the default icon.
            return categoryToStatesMapping.Keys
                .Select(key => new {
                    key,
                    ignoredByCleaner = ResultBlacklistManager.Instance(_log).IsPatternBlacklisted(key)
                })
                .Select(e => new {
                    e, childNodes = GenerateChildNodes(categoryToStatesMapping[e.key])
                })
                .Select(e => new {
                    e, imageUri = GenerateImageUri(_log, e.e.key.ImageName) ??
                                  GenerateImageUri(_log, "VisualBasic.ico")
                })
                .Select(e => (IResultTreeNode)new ResultTreeNode(_log, e.e.e.key.Name, e.e.childNodes, e.e.e.ignoredByCleaner,
                    null, e.e.e.key, e.imageUri))
                .ToList();
        }

        
        /// <summary>
        /// Normally returns a pack URI into the application's icon resources. Only with
        /// checkForImageFile set and a matching file in the icons folder under the base directory
        /// does it return a file URI. A null or empty name gives null. A URI that cannot be built
        /// is logged and also gives null, which callers replace with the default icon.
        /// </summary>
        internal static Uri GenerateImageUri(IAbLog log, string imageName, bool checkForImageFile = false) {
            if (string.IsNullOrEmpty(imageName)) return null;
            string iconsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "icons", imageName);
            try {
                return checkForImageFile && File.Exists(iconsPath)
                    ? new Uri(iconsPath)
                    : new Uri("pack://application:,,,/WashAndGo;component/Resources/Icons/" + imageName);
            }
            catch (Exception e) {
                log.Warn($"Error generating image URI for '{imageName}'", e);
                return null;
            }
        }

        /// <summary>
        /// Makes one childless leaf per state, named by the state's simple name. Leaves are then
        /// de-duplicated by name in input order: the first keeps its place, and later ones with the
        /// same name are passed to it through AddHiddenParallelNode instead of being listed.
        /// </summary>
        private IEnumerable<IResultTreeNode> GenerateChildNodes(IEnumerable<AbstractState> abstractStates) {
            var childNodes = abstractStates
                .Select(state => new {
                    state, ignoredByCleaner = ResultBlacklistManager.Instance(_log).IsStateBlacklisted(state)
                })
                .Select(e => new ResultTreeNode(_log, e.state.GetSimpleName(), new List<IResultTreeNode>(), e.ignoredByCleaner,
                    e.state)).Cast<IResultTreeNode>().ToList();


            IList<IResultTreeNode> noDuplicates = new List<IResultTreeNode>();
            ISet<string> seenNames = new HashSet<string>();
            foreach (var node in childNodes) {
                if (seenNames.Contains(node.Name)) {
                    (noDuplicates.Where(element => element.Name.Equals(node.Name)).FirstOrDefault() as ResultTreeNode)
                        ?.AddHiddenParallelNode(node);
                    continue;
                }

                noDuplicates.Add(node);
                seenNames.Add(node.Name);
            }


            return noDuplicates;
        }


        /// <summary>
        /// File-content states are grouped by the parent directory categories of their file, in the
        /// same way as plain file states.
        /// </summary>
        private static void AddMappingForFileContentState(FileContentState contentState,
            Dictionary<CCategoryPattern, ISet<AbstractState>> categoryToStatesMapping) {
            var parentDirectoryCategories = contentState.FileState.FilePattern.ParentDirectories
                .Select(parentDirectoryPattern => parentDirectoryPattern.Category);
            foreach (var category in parentDirectoryCategories) {
                AddToMapping(category, contentState, categoryToStatesMapping);
            }
        }

        private static void AddMappingForFileState(FileState fileState,
            Dictionary<CCategoryPattern, ISet<AbstractState>> categoryToStatesMapping) {
            var parentDirectoryCategories = fileState.FilePattern.ParentDirectories
                .Select(parentDirectoryPattern => parentDirectoryPattern.Category);
            foreach (var category in parentDirectoryCategories) {
                AddToMapping(category, fileState, categoryToStatesMapping);
            }
        }

        /// <summary>
        /// Null categories are dropped, so states whose parent directories have no category never
        /// reach the tree. Each category's set ignores a state that is already present.
        /// </summary>
        private static void AddToMapping(CCategoryPattern category, AbstractState stateToAdd,
            Dictionary<CCategoryPattern, ISet<AbstractState>> categoryToStatesMapping) {
            lock (categoryToStatesMapping) {
                if (category == null) return;


                if (categoryToStatesMapping.ContainsKey(category)) {
                    categoryToStatesMapping[category].Add(stateToAdd);
                }
                else {
                    categoryToStatesMapping.Add(category, new HashSet<AbstractState> {stateToAdd});
                }
            }
        }
    }
}
