/*
 * Records the result of undoing one ReversionEntry: whether it was completely removed, and which
 * file strings passed or failed.
 */
using System.Collections.Generic;

namespace FusionGlobal.Models
{
    public class UndoAnalytics
    {
        public bool IsCompletelyRemoved { get; set; }
        public List<string> PassedFiles { get; set; }
        public List<string> FailedFiles { get; set; }
        public ReversionEntry Entry { get; set; }
    }
}
