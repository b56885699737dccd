using System.Collections.Generic;
using System.Linq;

namespace WashAndGo.Api.Results.ResultTree
{
    /// <summary>
    /// The application patterns each cleaning mode cleans: Express takes the known caches and
    /// temporary files, Intensive adds the known logs; everything else is cleaned in Radical only.
    /// </summary>
    public static class CleaningSelectionPresets
    {
        public static HashSet<long> DontIgnoreExpress { get; } =
            new HashSet<long>(ApplicationIdHelper.KnownCacheRelatedIds.Concat(ApplicationIdHelper.KnownTempRelatedIds));

        public static HashSet<long> DontIgnoreIntensive { get; } =
            new HashSet<long>(DontIgnoreExpress.Concat(ApplicationIdHelper.KnownLogRelatedIds));
    }
}
