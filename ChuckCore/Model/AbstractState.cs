using System.Collections.Generic;
using ChuckCore.Model.Patterns;

namespace ChuckCore.Model
{
    /// <summary>
    /// Something the search found: a file, a folder, entries in a file, a registry key or value.
    /// </summary>
    public abstract class AbstractState
    {
        protected AbstractState(CPattern pattern)
        {
            Pattern = pattern;
        }

        public CPattern Pattern { get; }

        /// <summary>
        /// The full path or key.
        /// </summary>
        public abstract string GetName();

        /// <summary>
        /// The short name shown in the result tree.
        /// </summary>
        public abstract string GetSimpleName();

        public bool IsBlacklisted(IDictionary<long, bool> blacklistedIds)
        {
            return Pattern.IsBlacklisted(blacklistedIds);
        }
    }
}
