// Stand-in for the maker's AbSettings library (not in this tree): values kept by key in an XML file in the application's local data folder.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace AbSettings
{
    public class Store
    {
        private readonly object _lock = new object();

        internal Store()
        {
        }

        private static string StoreFile => Path.Combine(G.S.DataFolder, "AbSettings.xml");

        public T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                var element = Load().Elements("value").FirstOrDefault(e => (string)e.Attribute("key") == key);
                return element == null ? defaultValue : (T)Convert.ChangeType(element.Value, typeof(T), CultureInfo.InvariantCulture);
            }
        }

        public void Set<T>(string key, T value)
        {
            lock (_lock)
            {
                var document = Load();
                document.Elements("value").Where(e => (string)e.Attribute("key") == key).Remove();
                var text = value is DateTime date ? date.ToString("o") : Convert.ToString(value, CultureInfo.InvariantCulture);
                document.Add(new XElement("value", new XAttribute("key", key), text));
                Directory.CreateDirectory(G.S.DataFolder);
                document.Save(StoreFile);
            }
        }

        private static XElement Load()
        {
            return File.Exists(StoreFile) ? XElement.Load(StoreFile) : new XElement("store");
        }
    }
}
