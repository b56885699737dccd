// Stand-in for the maker's MFT scanner AbMft: the master file table is not here, so entries come from walking the directories
// with System.IO. Symbolic links and junctions are listed but not followed; folders that cannot be read are skipped. File
// ids are not visible to System.IO, so IgnoreDuplicatedFileIds changes nothing.
using System.Collections.Generic;
using System.IO;
using AbMft.FileSystemScanner;

namespace AbMft
{
    internal static class DirectoryWalker
    {
        public static IEnumerable<FileEntry> Walk(string folder)
        {
            var pending = new Stack<DirectoryInfo>();
            pending.Push(new DirectoryInfo(folder));
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                FileSystemInfo[] children;
                try
                {
                    children = current.GetFileSystemInfos();
                }
                catch (IOException)
                {
                    continue;
                }
                catch (System.UnauthorizedAccessException)
                {
                    continue;
                }
                foreach (var child in children)
                {
                    if (child is DirectoryInfo directory)
                    {
                        if (!directory.Attributes.HasFlag(FileAttributes.ReparsePoint))
                        {
                            pending.Push(directory);
                        }
                        yield return new FileEntry { Name = child.Name, FullPath = child.FullName, FileType = FileEntry.eFileType.Directory };
                    }
                    else
                    {
                        long length = 0;
                        try
                        {
                            length = ((FileInfo)child).Length;
                        }
                        catch (IOException)
                        {
                        }
                        yield return new FileEntry { Name = child.Name, FullPath = child.FullName, FileType = FileEntry.eFileType.File, RealSize = length, AllocatedSize = length };
                    }
                }
            }
        }
    }
}
