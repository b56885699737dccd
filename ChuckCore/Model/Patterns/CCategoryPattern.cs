using System.Collections.Generic;
using System.Linq;
using ChuckCore.Model.Enums;

namespace ChuckCore.Model.Patterns
{
    /// <summary>
    /// A category of the pattern file. Name holds the German and the English name as
    /// "German/English".
    /// </summary>
    public class CCategoryPattern : CPattern
    {
        public string Name { get; internal set; }

        public string ImageName { get; internal set; }

        public PatternType PatternType { get; internal set; }

        public List<CCategoryPattern> ChildCategories { get; } = new List<CCategoryPattern>();

        public List<CDirectoryPattern> DirectoryPatterns { get; } = new List<CDirectoryPattern>();

        public List<CRegistryKeyPattern> RegistryKeyPatterns { get; } = new List<CRegistryKeyPattern>();

        public IEnumerable<CCategoryPattern> RecursivelyGetChildCategories()
        {
            return ChildCategories.SelectMany(child => new[] { child }.Concat(child.RecursivelyGetChildCategories())).ToList();
        }
    }
}
