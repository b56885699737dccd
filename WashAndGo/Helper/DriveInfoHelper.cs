using System;
using System.IO;

namespace WashAndGo.Helper
{
    public static class DriveInfoHelper
    {
        /// <summary>
        /// The bytes of all files below the folder. Folders that cannot be read (access denied,
        /// removed meanwhile) count as empty, so the walk goes on past them.
        /// </summary>
        public static long GetDirectorySizeInformation(DirectoryInfo directory)
        {
            long size = 0;
            try
            {
                foreach (var file in directory.EnumerateFiles())
                {
                    try
                    {
                        size += file.Length;
                    }
                    catch (IOException)
                    {
                    }
                }

                foreach (var subDirectory in directory.EnumerateDirectories())
                {
                    // Links and junctions are not followed: their target is counted where it lies.
                    if ((subDirectory.Attributes & FileAttributes.ReparsePoint) == 0)
                    {
                        size += GetDirectorySizeInformation(subDirectory);
                    }
                }
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is IOException || e is System.Security.SecurityException)
            {
            }
            return size;
        }
    }
}
