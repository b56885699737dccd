// Stand-in for the maker's RegCleaner library: splits a full registry path into hive name and subkey.
namespace RegCleaner
{
    public static class RegistryHives
    {
        /// <summary>
        /// "HKEY_CURRENT_USER\Software\App" gives "HKEY_CURRENT_USER".
        /// </summary>
        public static string GetRegistryHiveName(string registryPath)
        {
            var index = registryPath.IndexOf('\\');
            return index < 0 ? registryPath : registryPath.Substring(0, index);
        }

        /// <summary>
        /// "HKEY_CURRENT_USER\Software\App" gives "Software\App".
        /// </summary>
        public static string GetRegistrySubkey(string registryPath)
        {
            var index = registryPath.IndexOf('\\');
            return index < 0 ? string.Empty : registryPath.Substring(index + 1);
        }
    }
}
