// Stand-in for the maker's AbCommons library (not in this tree): what the running build is for.
namespace AbCommons.Models
{
    public enum Purpose
    {
        None,
        TrialVersion
    }
}
