// Stand-in for the maker's AbRegistryWrapper library: the Windows error codes AbRegistryScanner compares with.
namespace AbRegistryWrapper
{
    public static class AbConstants
    {
        public const int ERROR_FILE_NOT_FOUND = 2;
    }
}
