// Stand-in for the maker's RegCleaner library: why a registry entry was found.
namespace RegCleaner.Enums
{
    public enum Problem
    {
        ValueMatch
    }
}
