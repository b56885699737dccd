// Stand-in for the maker's file shredder library (not in this tree): the ways of deleting a file, numbered as
// DriveScan's DeleteMethod, so a stored 8 is the Gutmann method in both.
namespace Shredder
{
    public static class Shredder
    {
        public enum DeleteMethods
        {
            SIMPLE = 0,
            RECYCLEBIN = 1,
            SHREDDER_FAST = 2,
            SHREDDER_GOST = 3,
            SHREDDER_DOD_E = 4,
            SHREDDER_SHNEIER = 5,
            SHREDDER_VSITR = 6,
            SHREDDER_DOD_ECE = 7,
            SHREDDER_GUTMANN = 8,
        }
    }
}
