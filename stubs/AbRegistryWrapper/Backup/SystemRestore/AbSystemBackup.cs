// Stand-in for the maker's AbRegistryWrapper library: System Restore is not here, so ending a restore point does nothing.
namespace AbRegistryWrapper.Backup.SystemRestore
{
    public static class AbSystemBackup
    {
        public static void EndRestore(long contextId)
        {
        }
    }
}
