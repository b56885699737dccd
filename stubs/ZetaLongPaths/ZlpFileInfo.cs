// Stand-in for the ZetaLongPaths library (not served here): file information over System.IO.
using System.IO;

namespace ZetaLongPaths
{
    public class ZlpFileInfo
    {
        public ZlpFileInfo(string path)
        {
            OriginalPath = path;
            FullName = Path.GetFullPath(path);
        }

        public string OriginalPath { get; }
        public string FullName { get; }
        public string Extension => Path.GetExtension(FullName);
        public long Length => new FileInfo(FullName).Length;
        public Native.FileAttributes Attributes => (Native.FileAttributes)File.GetAttributes(FullName);

        public override string ToString() => FullName;
    }
}
