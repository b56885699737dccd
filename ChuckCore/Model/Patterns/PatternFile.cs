using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ChuckCore.Model.Enums;

namespace ChuckCore.Model.Patterns
{
    /// <summary>
    /// Reads the pattern file (WashAndGo.snf), plain XML:
    /// Patterns / Category (Id, Name, ImageName, Type) / Category, Directory (Id, Path, Recursive)
    /// / File (Id, Mask, OlderThanThreshold, Backup), and RegistryKey (Id, Key, Value) in a
    /// category.
    /// </summary>
    internal static class PatternFile
    {
        /// <summary>
        /// Returns top-level categories only; nested ones hang off ChildCategories. Load throws on
        /// a missing file or malformed XML.
        /// </summary>
        internal static List<CCategoryPattern> Read(string fileName)
        {
            var root = XDocument.Load(ToLocalPath(fileName)).Root;
            return root.Elements("Category").Select(element => ReadCategory(element, null)).ToList();
        }

        /// <summary>
        /// Paths are written with backslashes; elsewhere than on Windows they take the local
        /// separator.
        /// </summary>
        internal static string ToLocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        private static CCategoryPattern ReadCategory(XElement element, CCategoryPattern parent)
        {
            // A missing Id makes the (long) cast throw. A missing Type defaults to Application,
            // and an unknown name makes Enum.Parse throw.
            var category = new CCategoryPattern
            {
                Id = (long)element.Attribute("Id"),
                Parent = parent,
                Name = (string)element.Attribute("Name"),
                ImageName = (string)element.Attribute("ImageName"),
                PatternType = (PatternType)Enum.Parse(typeof(PatternType), (string)element.Attribute("Type") ?? nameof(PatternType.Application)),
            };
            // Child categories are read before this category's own directories and keys, each with
            // this category as Parent.
            category.ChildCategories.AddRange(element.Elements("Category").Select(child => ReadCategory(child, category)));
            foreach (var directoryElement in element.Elements("Directory"))
            {
                // Recursive defaults to false when the attribute is absent.
                var directory = new CDirectoryPattern
                {
                    Id = (long)directoryElement.Attribute("Id"),
                    Parent = category,
                    Path = (string)directoryElement.Attribute("Path"),
                    Recursive = (bool?)directoryElement.Attribute("Recursive") ?? false,
                };
                foreach (var fileElement in directoryElement.Elements("File"))
                {
                    // The defaults are Mask '*', which matches every file, no age limit, and
                    // Backup on, so a file without attributes goes to the backup group.
                    var file = new CFilePattern
                    {
                        Id = (long)fileElement.Attribute("Id"),
                        Parent = directory,
                        Mask = (string)fileElement.Attribute("Mask") ?? "*",
                        OlderThanThreshold = (bool?)fileElement.Attribute("OlderThanThreshold") ?? false,
                        Backup = (bool?)fileElement.Attribute("Backup") ?? true,
                    };
                    file.ParentDirectories.Add(directory);
                    directory.FilePatterns.Add(file);
                }

                category.DirectoryPatterns.Add(directory);
            }

            // The Value attribute becomes ValueName. Without it the whole key is the target.
            category.RegistryKeyPatterns.AddRange(element.Elements("RegistryKey").Select(keyElement => new CRegistryKeyPattern
            {
                Id = (long)keyElement.Attribute("Id"),
                Parent = category,
                Key = (string)keyElement.Attribute("Key"),
                ValueName = (string)keyElement.Attribute("Value"),
            }));
            return category;
        }
    }
}
