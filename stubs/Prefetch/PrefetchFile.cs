// Stand-in for a Windows prefetch file reader (not served here): the Windows prefetch folder and its file format are
// not here, so no prefetch file is read; the caller skips every file it cannot open.
using System;

namespace Prefetch
{
    public static class PrefetchFile
    {
        public static IPrefetch Open(string file)
        {
            throw new NotSupportedException($"Prefetch files are not read here: {file}");
        }
    }
}
