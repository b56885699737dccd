using System.IO;
using ChuckCore.Model.Interfaces;
using ChuckCore.Model.Patterns;

namespace ChuckCore.Model
{
    /// <summary>
    /// A found file, counting as one entry whatever its Size.
    /// </summary>
    public class FileState : AbstractState, ICountableEntriesState
    {
        public FileState(CFilePattern filePattern, DirectoryState parentDirectory, string fileName, long size)
            : base(filePattern)
        {
            FilePattern = filePattern;
            ParentDirectory = parentDirectory;
            FileName = fileName;
            // Size is taken as passed in and never re-read from disk.
            Size = size;
        }

        public CFilePattern FilePattern { get; }

        public DirectoryState ParentDirectory { get; }

        /// <summary>
        /// The full path.
        /// </summary>
        public string FileName { get; }

        public long Size { get; }

        public long NumberOfCountableEntries => 1;

        /// <summary>
        /// Set when the file is to be kept from deletion.
        /// </summary>
        public bool DeletePrevented { get; set; }

        public override string GetName() => FileName;

        /// <summary>
        /// "C:\a\b.txt" gives "b.txt".
        /// </summary>
        public override string GetSimpleName() => Path.GetFileName(FileName);
    }
}
