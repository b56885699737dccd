/*
 * Turns a category pattern into a leaf node of the result tree. Id, name and image come from the
 * pattern. The node type is always APPLICATION. It has no children, so child lookup returns null
 * and subnode queries come back empty. Its ignored flag reads and writes the shared blacklist
 * manager rather than any field of its own. Equality and hashing go by Id.
 */
using AbLog.Commons.Interfaces;
using ChuckCore.Model.Patterns;
using System;
using System.Collections.Generic;
using System.Linq;
using WashAndGo.Api.Results.Blacklist;

namespace WashAndGo.Api.Results.ResultTree
{
    public partial class CPatternAsIResultTreeNode : IResultTreeNode
    {
        private readonly IAbLog _log;
        private readonly CCategoryPattern _pattern;
        private readonly int _nameHash;

        public CPatternAsIResultTreeNode(CCategoryPattern pattern, IAbLog log)
        {
            _log = log;
            _pattern = pattern;
            // The hash is taken once at construction, so it reflects the name at that moment; a
            // null name throws here.
            _nameHash = pattern.Name.GetHashCode();
        }

        public long Id => _pattern.Id;

        public string Name => _pattern.Name;

        /// <summary>
        /// Falls back to the VisualBasic.ico image when no URI can be built from the pattern's
        /// image name.
        /// </summary>
        public Uri Image => WgoResultsToTreeConverter.GenerateImageUri(_log, _pattern.ImageName, false) ?? WgoResultsToTreeConverter.GenerateImageUri(_log, "VisualBasic.ico", false);

        public ResultTreeNodeType TreeNodeType => ResultTreeNodeType.APPLICATION;

        public IEnumerable<IResultTreeNode> ChildNodes => new List<IResultTreeNode>();

        public bool IgnoredByCleaner
        {
            // Each read and write goes through the manager instance for this log, so every node
            // wrapping the same pattern sees the same flag.
            get => ResultBlacklistManager.Instance(_log).IsPatternBlacklisted(_pattern);
            set => ResultBlacklistManager.Instance(_log).SetPatternBlacklisted(_pattern, value);
        }

        public bool ChildNodesPartiallyIgnoredByCleaner => false;

        public long CleanDataSize => 0;

        public int NameHash => _nameHash;

        public IResultTreeNode GetChildNodeWithName(string subnodeName)
        {
            return null;
        }

        public string GetDisplayName(bool isGermanLanguage)
        {
            return ResultTreeNode.ParseWgoApplicationTreeNodeName(Name, isGermanLanguage);
        }

        public int CompareTo(IResultTreeNode other)
        {
            // Uses culture-sensitive string comparison of names; a null other throws.
            return string.Compare(Name, other.Name);
        }

        public IEnumerable<IResultTreeNode> GetAllSubnodesOfType(ResultTreeNodeType subnodeType)
        {
            return ChildNodes.Where(element => element.TreeNodeType == subnodeType).ToList();
        }

        public override bool Equals(object obj)
        {
            // Any IResultTreeNode with the same Id counts as equal, even one of another class;
            // non-nodes fall back to reference equality.
            if (!(obj is IResultTreeNode node)) return base.Equals(obj);
            return node.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
