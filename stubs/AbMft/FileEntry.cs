// Stand-in for the maker's MFT scanner AbMft: one file or directory found by walking the directories.
namespace AbMft.FileSystemScanner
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
