namespace DriveScan.Indexer
{
    /// <summary>
    /// An entry handed to a store: a directory path, or a file's directory path and name.
    /// </summary>
    public class MyContainer
    {
        public MyContainer(string path, EntryType entryType) : this(path, null, entryType)
        {
        }

        public MyContainer(string path, string fileName, EntryType entryType)
        {
            Path = path;
            FileName = fileName;
            EntryType = entryType;
        }

        public string Path { get; }
        public string FileName { get; }
        public EntryType EntryType { get; }
    }
}
