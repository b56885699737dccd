/*
 * An immutable record of one registry finding: its hive, view, key path, value name and value,
 * plus the scan type and clean action. Only the cleanup flag can change after construction. It
 * renders two path strings: a short key-and-name form for display, and a full form that starts
 * with the hive's root name.
 */
namespace AbRegistryScanner
{
    using Microsoft.Win32;

    public class AbScanResultItem
    {
        readonly RegistryHive _registryHive;
        readonly RegistryView _registryView;

        readonly string _key;
        readonly string _value;
        readonly string _data;

        readonly AbScanTypeEnum _scanType;
        bool _shouldBeCleaned;
        AbCleanActionEnum _cleanAction;
        readonly string _valueName;

        public RegistryHive RegistryHive
        {
            get
            {
                return _registryHive;
            }
        }

        public RegistryView RegistryView
        {
            get
            {
                return _registryView;
            }
        }

        public string Key
        {
            get
            {
                return _key;
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
        }

        public string ValueName
        {
            get
            {
                return _valueName;
            }
        }

        public string Data
        {
            get
            {
                return _data;
            }
        }

        public AbScanTypeEnum ScanType
        {
            get
            {
                return _scanType;
            }
        }

        public bool ShouldBeCleaned
        {
            get
            {
                return _shouldBeCleaned;
            }

            set
            {
                _shouldBeCleaned = value;
            }
        }

        public AbCleanActionEnum CleanAction
        {
            get
            {
                return _cleanAction;
            }
        }

        /// <summary>
        /// When only the required arguments are given, the item is marked for cleaning with the
        /// CleanValue action and an empty value name, so ToString then ends in a trailing
        /// backslash.
        /// </summary>
        public AbScanResultItem(RegistryHive registryHive, string key, string value, RegistryView registryView, AbScanTypeEnum scanType, AbCleanActionEnum abCleanActionEnum = AbCleanActionEnum.CleanValue, bool shouldBeCleaned = true, string valueName = "")
        {
            _key = key;
            _value = value;
            _valueName = valueName;
            _scanType = scanType;
            _registryView = registryView;
            _registryHive = registryHive;
            _shouldBeCleaned = shouldBeCleaned;
            _cleanAction = abCleanActionEnum;
        }

        /// <summary>
        /// Joins Key and ValueName with a backslash and leaves out the hive. For example, Key
        /// "Software\App" and ValueName "Path" give "Software\App\Path".
        /// </summary>
        public override string ToString()
        {
            return Key + @"\" + ValueName;
        }

        /// <summary>
        /// Builds the hive-qualified path that AbScanner uses as the blacklist entry for this item.
        /// For example, a CurrentUser item with Key "Software\App" and ValueName "Path" gives
        /// "HKEY_CURRENT_USER\Software\App\Path".
        /// </summary>
        internal string ToCompleteString()
        {
            var result = "";

            // Each member of RegistryHive maps to its root key name. A hive value outside these
            // cases leaves the prefix empty, so the result would begin with a backslash.
            switch (_registryHive)
            {
                case RegistryHive.ClassesRoot:
                    result = "HKEY_CLASSES_ROOT";
                    break;
                case RegistryHive.CurrentUser:
                    result = "HKEY_CURRENT_USER";
                    break;
                case RegistryHive.LocalMachine:
                    result = "HKEY_LOCAL_MACHINE";
                    break;
                case RegistryHive.Users:
                    result = "HKEY_USERS";
                    break;
                case RegistryHive.PerformanceData:
                    result = "HKEY_PERFORMANCE_DATA";
                    break;
                case RegistryHive.CurrentConfig:
                    result = "HKEY_CURRENT_CONFIG";
                    break;
                case RegistryHive.DynData:
                    result = "HKEY_DYN_DATA";
                    break;
            }

            result = result + @"\" + Key + @"\" + ValueName;

            return result;
        }
    }
}
