using System.IO;
using ChuckCore.Model;
using ChuckCore.Model.Patterns;
using Microsoft.Win32;

namespace ChuckCore.Perform.StateFactories
{
    /// <summary>
    /// Makes states from what the search finds, reading sizes and counts where they are.
    /// </summary>
    internal static class StateFactory
    {
        internal static FileState CreateFileState(CFilePattern filePattern, DirectoryState parentDirectory, string fileName)
        {
            parentDirectory.AddEntry();
            return new FileState(filePattern, parentDirectory, fileName, new FileInfo(fileName).Length);
        }

        /// <summary>
        /// Null when the key, or the value the pattern names, is not there. A key counts its
        /// values, at least one.
        /// </summary>
        internal static RegistryKeyState CreateRegistryKeyState(CRegistryKeyPattern pattern, RegistryKey key)
        {
            if (key == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(pattern.ValueName))
            {
                return new RegistryKeyState(pattern, pattern.Key, null, System.Math.Max(1, key.ValueCount));
            }

            return key.GetValue(pattern.ValueName) == null ? null : new RegistryKeyState(pattern, pattern.Key, pattern.ValueName, 1);
        }
    }
}
