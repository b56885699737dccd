// Stand-in for the maker's AbSettingsKeeper library (not in this tree): settings kept in an XML file of their own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using AbSettingsKeeper.Managers;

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

        /// <summary>
        /// The settings of an application, in Settings.xml in its folder under the user's local
        /// application data, or under the common application data when they are not per user.
        /// XML is the only way of keeping them here.
        /// </summary>
        public SettingsKeeper(ManagerType managerType, string applicationName, bool perUser)
            : this(Path.Combine(Environment.GetFolderPath(perUser ? Environment.SpecialFolder.LocalApplicationData : Environment.SpecialFolder.CommonApplicationData),
                applicationName, "Settings.xml"))
        {
        }

        public string File { get; }

        /// <summary>
        /// The value stored under key, read as the type of the default; the default when none is stored.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                var entry = _entries.Find(element => element.Key == key);
                return entry == null ? defaultValue : (T)Convert.ChangeType(entry.Value, typeof(T), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Stores value under key as invariant text and saves the file.
        /// </summary>
        public void SetEntry(string key, object value)
        {
            SetEntry(new SettingEntry(key, null, Convert.ToString(value, CultureInfo.InvariantCulture), null));
        }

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
