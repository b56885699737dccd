using ChuckCore.Model.Interfaces;
using ChuckCore.Model.Patterns;
using ChuckCore.Perform.FileContentPatternProcessors;

namespace ChuckCore.Model
{
    /// <summary>
    /// Entries inside a file that a content processor removes, leaving the file in place.
    /// </summary>
    public class FileContentState : AbstractState, ICountableEntriesState
    {
        private readonly IFileContentPatternProcessor _processor;

        public FileContentState(CPattern pattern, FileState fileState, IFileContentPatternProcessor processor)
            : base(pattern)
        {
            FileState = fileState;
            _processor = processor;
        }

        public FileState FileState { get; }

        /// <summary>
        /// Size and count are asked from the processor on each read and are not kept here.
        /// </summary>
        public long Size => _processor.GetDataSize();

        public long NumberOfCountableEntries => _processor.GetEntriesCount();

        /// <summary>
        /// Both names come from the file, so this state shows under the file's own name.
        /// </summary>
        public override string GetName() => FileState.GetName();

        public override string GetSimpleName() => FileState.GetSimpleName();
    }
}
