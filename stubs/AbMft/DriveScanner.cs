// Stand-in for the maker's MFT scanner AbMft: scans whole drives by walking their directories (see DirectoryWalker).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbMft.FileSystemScanner;

namespace AbMft
{
    public class DriveScanner : IDisposable
    {
        public bool IgnoreDuplicatedFileIds { get; set; }

        public List<FileEntry> ScanAll(bool fixedDrivesOnly, bool includeNetworkDrives)
        {
            return DriveInfo.GetDrives()
                .Where(d => d.IsReady && (!fixedDrivesOnly || d.DriveType == DriveType.Fixed) && (includeNetworkDrives || d.DriveType != DriveType.Network))
                .SelectMany(d => ScanEnumerable(d.Name))
                .ToList();
        }

        public IEnumerable<FileEntry> ScanEnumerable(string drive)
        {
            return DirectoryWalker.Walk(new DriveInfo(drive).RootDirectory.FullName);
        }

        public void Dispose()
        {
        }
    }
}
