/*
 * Links one SourceFile string to a list of reference strings.
 */
using System.Collections.Generic;

namespace FusionGlobal.Models
{
    public class ReversionEntry
    {
        public string SourceFile { get; set; }
        public List<string> References { get; set; }
    }
}
