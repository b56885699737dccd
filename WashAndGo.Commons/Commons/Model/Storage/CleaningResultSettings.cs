using System;
using WashAndGo.Api.Model;

namespace WashAndGo.Commons.Model.Storage
{
    /// <summary>
    /// A new instance has LastCleaning at DateTime.MinValue and both results null.
    /// </summary>
    public class CleaningResultSettings
    {
        public DateTime LastCleaning { get; set; }
        public CleaningResultValueObject LastCleaningResult { get; set; }
        public CleaningResultValueObject AllTimeCleaningResult { get; set; }
    }
}
