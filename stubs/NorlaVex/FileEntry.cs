// Stand-in for the MFT scanner's entry (NorlaVex, formerly AbMft): one file or directory found by the walk.
namespace NorlaVex.FileSystemScanner
{
    public class FileEntry
    {
        public enum eFileType
        {
            File,
            Directory
        }

        public string Name { get; set; }
        public string FullPath { get; set; }
        public eFileType FileType { get; set; }
        public long RealSize { get; set; }
        public long AllocatedSize { get; set; }
    }
}
