/*
 * Result holder pairing a double per file category with a total byte count.
 */
using System.Collections.Generic;

namespace WashAndGo.Api.Results.ResultTree
{
    public class GetNuberOfSizeOfAllGarbageFilesResult
    {
        public enum Filecategories { temp, downloads, recycle, logs, other, registry, cache, none };

        /// <summary>
        /// Starts empty, so a category has no key until a value is set.
        /// </summary>
        public Dictionary<Filecategories, double> fileCats = new Dictionary<Filecategories, double>();
        public long allBytes;
    }
}
