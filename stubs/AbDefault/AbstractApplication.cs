// Stand-in for the maker's AbDefault library (not in this tree): what the running application tells its parts,
// set by the application at start.
using AbCommons.Models;
using AbLog.Commons.Interfaces;

namespace AbDefault
{
    public static class AbstractApplication
    {
        public static AppInformation AppInformation { get; set; }

        public static AbLanguage.Language Language { get; set; }

        public static IAbLog Log { get; set; }
    }
}
