// Stand-in for the maker's AbCommons library (not in this tree): the application's folders.
using System;
using System.IO;

namespace AbCommons.Helper
{
    public static class ApplicationPathHelper
    {
        public static string GetApplicationLocalAppDataPath(string company, string appName)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), company, appName);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
