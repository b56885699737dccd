// Stand-in for the maker's AbSettingsKeeper library (not in this tree): settings kept in an XML file of their own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace AbSettingsKeeper
{
    public class SettingsKeeper
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<SettingEntry>));
        private readonly object _lock = new object();
        private readonly List<SettingEntry> _entries;

        public SettingsKeeper(string file)
        {
            File = file;
            _entries = Load();
        }

        public string File { get; }

        public List<SettingEntry> GetAllEntries(string category)
        {
            lock (_lock)
            {
                return _entries.Where(entry => entry.Category == category).ToList();
            }
        }

        public void SetEntry(SettingEntry entry)
        {
            lock (_lock)
            {
                var existing = _entries.FindIndex(element => element.Key == entry.Key);
                if (existing >= 0)
                {
                    _entries[existing] = entry;
                }
                else
                {
                    _entries.Add(entry);
                }

                Save();
            }
        }

        public void RemoveEntry(string key)
        {
            lock (_lock)
            {
                if (_entries.RemoveAll(entry => entry.Key == key) > 0)
                {
                    Save();
                }
            }
        }

        public void ClearAllEntries()
        {
            lock (_lock)
            {
                _entries.Clear();
                Save();
            }
        }

        private List<SettingEntry> Load()
        {
            if (!System.IO.File.Exists(File))
            {
                return new List<SettingEntry>();
            }

            using (var stream = System.IO.File.OpenRead(File))
            {
                return (List<SettingEntry>)Serializer.Deserialize(stream);
            }
        }

        private void Save()
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(File));
            Directory.CreateDirectory(folder);
            using (var stream = System.IO.File.Create(File))
            {
                Serializer.Serialize(stream, _entries);
            }
        }
    }
}
