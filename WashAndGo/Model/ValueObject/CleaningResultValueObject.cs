using System.Collections.Generic;
using WashAndGo.Api.Results.ResultTree;

namespace WashAndGo.Model.ValueObject
{
    /// <summary>
    /// The outcome of a cleaning as the older screens show it: the traces removed, the space freed
    /// in MB, and the freed MB per file category.
    /// </summary>
    public class CleaningResultValueObject
    {
        public long Traces { get; set; }

        public double Size { get; set; }

        public double SizeOpenTillRestart { get; set; }

        public Dictionary<GetNuberOfSizeOfAllGarbageFilesResult.Filecategories, double> fileCats { get; set; } = new Dictionary<GetNuberOfSizeOfAllGarbageFilesResult.Filecategories, double>();
    }
}
