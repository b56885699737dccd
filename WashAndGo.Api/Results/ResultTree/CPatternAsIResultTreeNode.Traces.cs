using System.Collections.Generic;

namespace WashAndGo.Api.Results.ResultTree
{
    public partial class CPatternAsIResultTreeNode
    {
        /// <summary>
        /// A node built from a pattern stands for the catalogue entry, not for found traces, and
        /// keeps no children: nothing to count and nothing to merge.
        /// </summary>
        public long GetTraces() => 0;

        public void MergeChildNodes(IEnumerable<IResultTreeNode> childNodes)
        {
        }
    }
}
