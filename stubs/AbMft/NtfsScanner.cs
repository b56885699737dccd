// Stand-in for the maker's MFT scanner AbMft: scans one folder of a drive by walking its directories (see DirectoryWalker).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbMft.FileSystemScanner;

namespace AbMft
{
    public class NtfsScanner : IDisposable
    {
        public static int MinCapacity { get; set; }

        public bool IgnoreDuplicatedFileIds { get; set; }

        /// <summary>
        /// The folder is taken relative to the root of the drive, e.g. drive "D" and folder "\Photos".
        /// </summary>
        public List<FileEntry> Scan(string drive, string folder)
        {
            var path = Path.Combine(new DriveInfo(drive).RootDirectory.FullName, folder.TrimStart('\\', '/'));
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException(path);
            }
            var entries = new List<FileEntry>(MinCapacity);
            entries.AddRange(DirectoryWalker.Walk(path));
            return entries;
        }

        public void Dispose()
        {
        }
    }
}
