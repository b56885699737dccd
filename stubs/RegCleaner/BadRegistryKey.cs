// Stand-in for the maker's RegCleaner library: one registry key or value that a scan or a pattern found.
using System;
using AbRegistryScanner;
using RegCleaner.Enums;

namespace RegCleaner
{
    /// <summary>
    /// Two keys are equal when their UIPath is, so sets merge a key found by several scanners.
    /// </summary>
    public class BadRegistryKey
    {
        public Problem Problem { get; }
        public RegScannerTypes RegScannerType { get; }

        /// <summary>
        /// The scanner's own finding; null for keys from patterns.
        /// </summary>
        public AbScanResultItem ScanResultItem { get; }

        /// <summary>
        /// Hive and subkey, e.g. "HKEY_CURRENT_USER\Software\App".
        /// </summary>
        public string RegKeyPath { get; }

        /// <summary>
        /// RegKeyPath and, for a value, its name: "HKEY_CURRENT_USER\Software\App\Path".
        /// </summary>
        public string UIPath { get; }

        public BadRegistryKey(Problem problem, string hiveName, string subkey, string valueName, RegScannerTypes regScannerType, AbScanResultItem scanResultItem)
        {
            Problem = problem;
            RegScannerType = regScannerType;
            ScanResultItem = scanResultItem;
            RegKeyPath = hiveName + @"\" + subkey;
            UIPath = string.IsNullOrEmpty(valueName) ? RegKeyPath : RegKeyPath + @"\" + valueName;
        }

        public override bool Equals(object obj) =>
            obj is BadRegistryKey other && string.Equals(UIPath, other.UIPath, StringComparison.OrdinalIgnoreCase);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(UIPath);

        public override string ToString() => UIPath;
    }
}
