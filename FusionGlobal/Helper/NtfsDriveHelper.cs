using AbLog.Commons.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace FusionGlobal.Helper
{
    public static class NtfsDriveHelper
    {
        /// <summary>
        /// The ready drives formatted with NTFS; a drive that cannot be read is logged and left out.
        /// </summary>
        public static List<DriveInfo> GetNtfsDrives(IAbLog log)
        {
            List<DriveInfo> drives = new List<DriveInfo>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                try
                {
                    if (drive.IsReady && drive.DriveFormat.Equals("NTFS", StringComparison.OrdinalIgnoreCase))
                    {
                        drives.Add(drive);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Cannot read drive " + drive.Name, e);
                }
            }
            return drives;
        }
    }
}
