/*
 * Carries the outcome of a search: the bad registry keys found, a count of traces to delete,
 * blacklisted and temporarily blacklisted ids, and ignored key strings, each set once by the
 * constructor and exposed through get-only properties.
 */
using System.Collections.Generic;
using RegCleaner;

namespace WashAndGo.Api.Model
{
    public class SearchResult
    {
        public IEnumerable<BadRegistryKey> BadKeys { get; }

        public long TracesToBeDeletedCount { get; }

        public IDictionary<long, bool> BlacklistedIds { get; }

        public IEnumerable<long> TemporaryBlacklistedIds { get; }

        public IEnumerable<string> IgnoreKeyList { get; }

        public SearchResult(
            IEnumerable<BadRegistryKey> badKeys, 
            long tracesToBeDeletedCount,
            IDictionary<long, bool> blacklistedIds,
            IEnumerable<long> temporaryBlacklistedIds,
            IEnumerable<string> ignoreKeyList)
        {
            // Arguments are stored as given, without null checks or copies, so a caller still
            // holding these collections can change what this object reports.
            BadKeys = badKeys;
            TracesToBeDeletedCount = tracesToBeDeletedCount;
            BlacklistedIds = blacklistedIds;
            TemporaryBlacklistedIds = temporaryBlacklistedIds;
            IgnoreKeyList = ignoreKeyList;
        }
    }
}
