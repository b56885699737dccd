using System.Collections.Generic;

namespace ChuckCore.Model.Patterns
{
    /// <summary>
    /// A node of the pattern file. Blacklisting a pattern id leaves out that pattern and
    /// everything beneath it.
    /// </summary>
    public abstract class CPattern
    {
        public long Id { get; internal set; }

        public CPattern Parent { get; internal set; }

        /// <summary>
        /// Walks from this node up to the root. An id mapped to false does not blacklist, and a
        /// null map blacklists nothing.
        /// </summary>
        public bool IsBlacklisted(IDictionary<long, bool> blacklistedIds)
        {
            for (var pattern = this; pattern != null && blacklistedIds != null; pattern = pattern.Parent)
            {
                if (blacklistedIds.TryGetValue(pattern.Id, out var isBlacklisted) && isBlacklisted)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The same upward walk, for the only-these-ids filter. The set must not be null.
        /// </summary>
        internal bool IsOrIsBeneathOneOf(ICollection<long> ids)
        {
            for (var pattern = this; pattern != null; pattern = pattern.Parent)
            {
                if (ids.Contains(pattern.Id))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
