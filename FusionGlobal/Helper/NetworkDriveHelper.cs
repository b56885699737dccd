using AbCommons.Models;
using AbLog.Commons.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace FusionGlobal.Helper
{
    public class NetworkDriveHelper
    {
        private readonly IAbLog _log;

        public NetworkDriveHelper(AppInformation appInfo, IAbLog log, string folder)
        {
            _log = log;
        }

        /// <summary>
        /// All files below the root of the given network drive; folders that cannot be read are
        /// logged and skipped.
        /// </summary>
        public List<string> LoadNetworkFiles(string drive)
        {
            List<string> files = new List<string>();
            // An explicit stack walks the tree depth-first without recursion, so deep folder trees
            // cannot exhaust the call stack.
            Stack<string> folders = new Stack<string>();
            // This sits outside the try, so an invalid drive name throws to the caller.
            folders.Push(new DriveInfo(drive).RootDirectory.FullName);
            while (folders.Count > 0)
            {
                string folder = folders.Pop();
                try
                {
                    // The files are added before the subfolders are listed; if that listing fails,
                    // the files stay but the subfolders are skipped.
                    files.AddRange(Directory.GetFiles(folder));
                    foreach (string subFolder in Directory.GetDirectories(folder))
                    {
                        folders.Push(subFolder);
                    }
                }
                catch (Exception e)
                {
                    _log.Warn("Cannot read network folder " + folder, e);
                }
            }
            return files;
        }
    }
}
