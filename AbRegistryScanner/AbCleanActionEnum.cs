/*
 * Tells whether a found entry is removed as a whole key or as a single value.
 */
namespace AbRegistryScanner
{
    public enum AbCleanActionEnum
    {
        CleanKey, CleanValue
    }
}
