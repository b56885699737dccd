using System.Threading;
using ChuckCore.Model.Interfaces;
using ChuckCore.Model.Patterns;

namespace ChuckCore.Model
{
    /// <summary>
    /// A folder holding found files; it counts the files found in it.
    /// </summary>
    public class DirectoryState : AbstractState, ICountableEntriesState
    {
        private long _numberOfCountableEntries;

        public DirectoryState(CDirectoryPattern directoryPattern, string path)
            : base(directoryPattern)
        {
            DirectoryPattern = directoryPattern;
            Path = path;
        }

        public CDirectoryPattern DirectoryPattern { get; }

        public string Path { get; }

        /// <summary>
        /// Interlocked.Read keeps the 64-bit read whole even in a 32-bit process.
        /// </summary>
        public long NumberOfCountableEntries => Interlocked.Read(ref _numberOfCountableEntries);

        /// <summary>
        /// Several threads may add at once without losing counts.
        /// </summary>
        internal void AddEntry()
        {
            Interlocked.Increment(ref _numberOfCountableEntries);
        }

        public override string GetName() => Path;

        /// <summary>
        /// "C:\a\b" gives "b"; a path ending in a separator gives an empty name.
        /// </summary>
        public override string GetSimpleName() => System.IO.Path.GetFileName(Path);
    }
}
