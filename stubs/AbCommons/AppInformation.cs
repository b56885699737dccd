// Stand-in for the maker's AbCommons library (not in this tree): the description of the running application.
namespace AbCommons.Models
{
    public class AppInformation
    {
        public string CompanyName { get; set; }
        public string AppName { get; set; }
        public double Version { get; set; }
        public bool DebugMode { get; set; }
        public Purpose Purpose { get; set; }
    }
}
