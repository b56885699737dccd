/*
 * Names the two cache cleaning options, OTHER and COOKIES.
 */
namespace DriveScan.InternetExplorerCleaner
{
    public enum CacheCleanOption
    {
        OTHER,
        COOKIES
    }
}
