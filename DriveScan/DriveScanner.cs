namespace DriveScan
{
    public static class DriveScanner
    {
        /// <summary>
        /// Writes a directory path the way the stores keep it: no trailing separator, except on a
        /// drive root ("c:\").
        /// </summary>
        public static string NormalizeDirectoryPath(string path)
        {
            return path == null || path.Length <= 3 ? path : path.TrimEnd('\\', '/');
        }
    }
}
