// Stand-in for the maker's AbRegistryWrapper library: writes the backed-up registry keys and values to a .wgreg file and reads them back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using AbRegistryWrapper.Backup.Model;
using Microsoft.Win32;

namespace AbRegistryWrapper.Backup
{
    /// <summary>
    /// A .wgreg file holds one line per key ("view TAB hive TAB key") and per value (the same,
    /// then "TAB name TAB kind TAB data in base64"). An item with a value name backs up that value
    /// ("Default" is the unnamed one); an item without one backs up its whole key with subkeys.
    /// </summary>
    public class AbRegistryBackup
    {
        public const string FileExtension = ".wgreg";

        public void StartBackup(string backupFolder, List<AbRegistryBackupItem> items, out long contextId)
        {
            contextId = DateTime.Now.Ticks;
            var lines = new List<string>();

            foreach (var item in items)
            {
                using (var key = RegistryKey.OpenBaseKey(item.RegistryHive, item.RegistryView).OpenSubKey(item.Key))
                {
                    if (key == null)
                    {
                        continue;
                    }

                    var prefix = item.RegistryView + "\t" + item.RegistryHive + "\t";
                    if (string.IsNullOrEmpty(item.ValueName))
                    {
                        AddKey(lines, prefix, key, item.Key);
                    }
                    else
                    {
                        AddValue(lines, prefix + item.Key, key, item.ValueName.Equals("Default") ? "" : item.ValueName);
                    }
                }
            }

            File.WriteAllLines(Path.Combine(backupFolder, contextId + FileExtension), lines);
        }

        private static void AddKey(List<string> lines, string prefix, RegistryKey key, string path)
        {
            lines.Add(prefix + path);
            foreach (var name in key.GetValueNames())
            {
                AddValue(lines, prefix + path, key, name);
            }

            foreach (var subKeyName in key.GetSubKeyNames())
            {
                using (var subKey = key.OpenSubKey(subKeyName))
                {
                    AddKey(lines, prefix, subKey, path + @"\" + subKeyName);
                }
            }
        }

        private static void AddValue(List<string> lines, string keyLine, RegistryKey key, string name)
        {
            var data = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
            if (data == null)
            {
                return;
            }

            byte[] bytes = data as byte[]
                ?? Encoding.UTF8.GetBytes(data is string[] strings ? string.Join("\0", strings) : Convert.ToString(data, CultureInfo.InvariantCulture));
            lines.Add(keyLine + "\t" + name + "\t" + key.GetValueKind(name) + "\t" + Convert.ToBase64String(bytes));
        }

        /// <summary>
        /// Writes every key and value of a .wgreg file back into the registry.
        /// </summary>
        public static void Restore(string backupFile)
        {
            foreach (var line in File.ReadAllLines(backupFile))
            {
                var fields = line.Split('\t');
                if (fields.Length < 3)
                {
                    continue;
                }

                var view = (RegistryView)Enum.Parse(typeof(RegistryView), fields[0]);
                var hive = (RegistryHive)Enum.Parse(typeof(RegistryHive), fields[1]);
                using (var key = RegistryKey.OpenBaseKey(hive, view).CreateSubKey(fields[2]))
                {
                    if (fields.Length < 6)
                    {
                        continue;
                    }

                    var kind = (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), fields[4]);
                    var bytes = Convert.FromBase64String(fields[5]);
                    var text = Encoding.UTF8.GetString(bytes);
                    switch (kind)
                    {
                        case RegistryValueKind.Binary:
                        case RegistryValueKind.None:
                        case RegistryValueKind.Unknown:
                            key.SetValue(fields[3], bytes, RegistryValueKind.Binary);
                            break;
                        case RegistryValueKind.MultiString:
                            key.SetValue(fields[3], text.Split('\0'), kind);
                            break;
                        case RegistryValueKind.DWord:
                            key.SetValue(fields[3], int.Parse(text, CultureInfo.InvariantCulture), kind);
                            break;
                        case RegistryValueKind.QWord:
                            key.SetValue(fields[3], long.Parse(text, CultureInfo.InvariantCulture), kind);
                            break;
                        default:
                            key.SetValue(fields[3], text, kind);
                            break;
                    }
                }
            }
        }
    }
}
