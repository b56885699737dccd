// Stand-in for the maker's AbRegistryWrapper library: lists subkeys and value names over Microsoft.Win32.Registry.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace AbRegistryWrapper
{
    public class AbRegistry
    {
        /// <summary>
        /// Names of the subkeys of path ("" is the hive root); empty when the key does not exist.
        /// </summary>
        public List<string> GetAllSubKeys(RegistryHive hive, string path, RegistryView view)
        {
            using (var key = OpenKey(hive, path, view))
            {
                return key == null ? new List<string>() : key.GetSubKeyNames().ToList();
            }
        }

        /// <summary>
        /// Names of the values of path; empty when the key does not exist.
        /// </summary>
        public List<string> GetAllValues(RegistryHive hive, string path, RegistryView view)
        {
            using (var key = OpenKey(hive, path, view))
            {
                return key == null ? new List<string>() : key.GetValueNames().ToList();
            }
        }

        private static RegistryKey OpenKey(RegistryHive hive, string path, RegistryView view)
        {
            var baseKey = RegistryKey.OpenBaseKey(hive, view);
            return string.IsNullOrEmpty(path) ? baseKey : baseKey.OpenSubKey(path);
        }
    }
}
