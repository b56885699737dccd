// Stand-in for the maker's AbCommons library (not in this tree): the version of the operating system.
using System;
using Microsoft.Win32;

namespace AbCommons.Helper
{
    public static class WindowsVersionHelper
    {
        public class ClientOsInfo
        {
            public int BuildNumber { get; set; }
        }

        /// <summary>
        /// The build number that Windows records for itself; where it records none, the one the runtime reports.
        /// </summary>
        public static ClientOsInfo GetClientOsInfo()
        {
            var build = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuildNumber", null) as string;
            return new ClientOsInfo { BuildNumber = int.TryParse(build, out var number) ? number : Environment.OSVersion.Version.Build };
        }
    }
}
