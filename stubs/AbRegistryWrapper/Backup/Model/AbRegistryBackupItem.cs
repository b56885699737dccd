// Stand-in for the maker's AbRegistryWrapper library: one registry entry to back up before it is cleaned.
using Microsoft.Win32;

namespace AbRegistryWrapper.Backup.Model
{
    public class AbRegistryBackupItem
    {
        public RegistryView RegistryView { get; }
        public RegistryHive RegistryHive { get; }
        public string Key { get; }
        public string ValueName { get; }
        public string Value { get; }

        public AbRegistryBackupItem(RegistryView registryView, RegistryHive registryHive, string key, string valueName, string value)
        {
            RegistryView = registryView;
            RegistryHive = registryHive;
            Key = key;
            ValueName = valueName;
            Value = value;
        }
    }
}
