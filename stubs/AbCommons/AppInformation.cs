// Stand-in for the maker's AbCommons library (not in this tree): the description of the running application.
namespace AbCommons.Models
{
    public class AppInformation
    {
    }
}
