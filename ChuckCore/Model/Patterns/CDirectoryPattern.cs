using System;
using System.Collections.Generic;

namespace ChuckCore.Model.Patterns
{
    /// <summary>
    /// A folder given with environment variables, such as %LOCALAPPDATA%\Temp.
    /// </summary>
    public class CDirectoryPattern : CPattern
    {
        public string Path { get; internal set; }

        public bool Recursive { get; internal set; }

        public CCategoryPattern Category => (CCategoryPattern)Parent;

        public long CategoryId => Category.Id;

        public List<CFilePattern> FilePatterns { get; } = new List<CFilePattern>();

        /// <summary>
        /// The folder with its variables expanded, or null while a variable is not set here.
        /// </summary>
        public string GetExpandedPath()
        {
            var path = PatternFile.ToLocalPath(Environment.ExpandEnvironmentVariables(Path));
            return path.Contains("%") || !System.IO.Path.IsPathRooted(path) ? null : System.IO.Path.GetFullPath(path);
        }
    }
}
