using AbMft.FileSystemScanner;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FusionScanner.Helper
{
    public class MftHelper
    {
        /// <summary>
        /// Create a new instance
        /// </summary>
        public MftHelper()
        {
            // Reduce Initialisation overhead
            AbMft.NtfsScanner.MinCapacity = 100_000;
        }

        /// <summary>
        /// Scan all entries on all drives
        /// </summary>
        public List<FileEntry> ScanAllEntries()
        {
            // Repeated file ids, such as hard links, are ignored so each file is listed once; the
            // scanner is disposed after every call.
            using (var scanner = new AbMft.DriveScanner
            {
                IgnoreDuplicatedFileIds = true
            })
            {
                return scanner.ScanAll(true, false);
            }
        }

        /// <summary>
        /// Scan all files on all drives
        /// </summary>
        public List<FileEntry> ScanAllFileEntries()
        {
            return FilterForOnlyFiles(ScanAllEntries());
        }

        /// <summary>
        /// Scan the given file system
        /// </summary>
        public List<FileEntry> ScanDriveEntries(string drive)
        {
            using (var scanner = new AbMft.DriveScanner
            {
                IgnoreDuplicatedFileIds = true
            })
            {
                return scanner.ScanEnumerable(drive).ToList();
            }
        }

        /// <summary>
        /// Scan for files on the given file system
        /// </summary>
        public List<FileEntry> ScanDriveFileEntries(string drive)
        {
            return FilterForOnlyFiles(ScanDriveEntries(drive));
        }

        /// <summary>
        /// Searches within the folder using the MFT
        /// </summary>
        public List<FileEntry> ScanFolderEntries(string folderPath)
        {
            var di = new DirectoryInfo(folderPath);
            // As in the file-only variant, the scanner receives the letter, e.g. "D", and the
            // path rooted on the drive, e.g. "\Photos".
            var driveLetter = di.Root.FullName.Substring(0, 1);

            using (var scanner = new AbMft.NtfsScanner
            {
                IgnoreDuplicatedFileIds = true
            })
            {
                return scanner.Scan(driveLetter, folderPath.Substring(2, folderPath.Length - 2));
            }
        }

        /// <summary>
        /// Scan all found files within the folder using the MFT
        /// </summary>
        public List<FileEntry> ScanFolderFileEntries(string folderPath)
        {
            var di = new DirectoryInfo(folderPath);
            // Keeps only the letter, e.g. "D:\" becomes "D", since both the NtfsScanner call and
            // the drive fallback take it in that form.
            var driveLetter = di.Root.FullName.Substring(0, 1);

            try
            {
                using (var scanner = new AbMft.NtfsScanner
                {
                    IgnoreDuplicatedFileIds = true
                })
                {
                    // Strips the first two characters, e.g. "D:\Photos" becomes "\Photos", so the
                    // path is rooted on the drive; this assumes a letter-and-colon prefix.
                    var folderEntries = scanner.Scan(driveLetter, folderPath.Substring(2, folderPath.Length - 2));
                    return FilterForOnlyFiles(folderEntries);
                }
            }
            catch
            {
                return ScanDriveFileEntries(driveLetter).Where(s => s.FullPath.StartsWith(folderPath, StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }

        private List<FileEntry> FilterForOnlyFiles(List<FileEntry> entries)
        {
            // Drops directories and any other non-file entries, so only files remain as
            // candidates.
            return entries.Where(x => x.FileType == FileEntry.eFileType.File).ToList();
        }
    }
}
