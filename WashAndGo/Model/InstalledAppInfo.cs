/*
 * Immutable record of one installed program, filled from an uninstall registry entry or an MSI
 * product and read by the scan that pairs each app with prefetch usage data.
 */
using System;

namespace WashAndGo.Model
{
    public class InstalledAppInfo
    {
        public string DisplayName { get; }

        public string InstallLocation { get; }

        public string Executable { get; }

        public string UninstallExecutable { get; }

        public DateTime? InstallDate { get; }

        public string Publisher { get; }

        public string IconPath { get; }

        /// <summary>
        /// Holds the registry EstimatedSize, a byte total of the install folder, or, for MSI
        /// products, int.MinValue.
        /// </summary>
        public double Size { get; }

        public InstalledAppInfo(string displayName, string installLocation, string executable, string uninstallExecutable, string publisher, string iconPath, double size, DateTime? installDate = null)
        {
            DisplayName = displayName;
            InstallLocation = installLocation;
            Executable = executable;
            UninstallExecutable = uninstallExecutable;
            InstallDate = installDate;
            Publisher = publisher;
            IconPath = iconPath;
            Size = size;
        }
    }
}
