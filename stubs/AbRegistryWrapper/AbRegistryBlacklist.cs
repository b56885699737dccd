// Stand-in for the maker's AbRegistryWrapper library: the ignore list of registry paths per view, kept in a file of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace AbRegistryWrapper
{
    /// <summary>
    /// One entry a line, "view TAB path". Paths compare without case and without a trailing
    /// backslash. An empty file path keeps the list in memory only.
    /// </summary>
    public class AbRegistryBlacklist
    {
        private readonly string _filePath;
        private readonly HashSet<string> _entries = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public AbRegistryBlacklist(string filePath)
        {
            _filePath = filePath;
            if (!string.IsNullOrEmpty(_filePath) && File.Exists(_filePath))
            {
                _entries.UnionWith(File.ReadAllLines(_filePath).Where(line => line.Length > 0));
            }
        }

        public void Add(string registryPath, RegistryView registryView)
        {
            _entries.Add(Entry(registryPath, registryView));
        }

        public bool IsListed(string registryPath, RegistryView registryView)
        {
            return _entries.Contains(Entry(registryPath, registryView));
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(_filePath))
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_filePath)));
            File.WriteAllLines(_filePath, _entries);
        }

        private static string Entry(string registryPath, RegistryView registryView)
        {
            return registryView + "\t" + registryPath.TrimEnd('\\');
        }
    }
}
