namespace ChuckCore.Perform.FileContentPatternProcessors
{
    /// <summary>
    /// Contract shared by every cleanup processor; callers can test, count and size entries before
    /// cleaning them.
    /// </summary>
    public interface IFileContentPatternProcessor
    {
        void PerformCleanup();
        bool TestPattern();
        int GetEntriesCount();
        long GetDataSize();
    }
}
