// Stand-in for the ZetaLongPaths library (not served here): path helpers over System.IO.
using System.IO;

namespace ZetaLongPaths
{
    public static class ZlpPathHelper
    {
        public static string Combine(string path1, string path2) => Path.Combine(path1, path2);
    }
}
