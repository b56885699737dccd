// Stand-in for the maker's AbCommons library (not in this tree): the folders of the running application.
using System;
using System.IO;
using AbCommons.Models;

namespace AbCommons.Helper
{
    public static class ApplicationPathHelper
    {
        /// <summary>
        /// The folder that holds the application's assemblies.
        /// </summary>
        public static string GetApplicationPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// The application's folder under the user's local application data; created when missing.
        /// </summary>
        public static string GetApplicationLocalAppDataPath(string companyName, string appName)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName, appName);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string GetApplicationLocalAppDataPath(AppInformation appInformation)
        {
            return GetApplicationLocalAppDataPath(appInformation.CompanyName, appInformation.AppName);
        }
    }
}
