using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbRegistryWrapper.Backup;
using AbRegistryWrapper.Backup.Model;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using RegCleaner;

namespace WashAndGo.Api
{
    /// <summary>
    /// The backup of one cleaning run: the files to be deleted in a password protected zip archive
    /// in the backup folder, and the registry entries to be removed beside it in
    /// "&lt;archive&gt;.wgreg", the file that Restore reads back.
    /// </summary>
    public class Backup
    {
        /// <summary>
        /// The password of every archive that has no user defined password; Restore opens them with it.
        /// </summary>
        internal const string ArchivePassword = "BACKUP_ARCHIVE_PASSWD";

        /// <summary>
        /// Used when a backup is created without a folder of its own.
        /// </summary>
        public static string DefaultBackupFolder { get; set; }

        public Backup(Search from, string folder, bool isGermanLanguage, double version)
        {
            From = from;
            Folder = string.IsNullOrEmpty(folder) ? DefaultBackupFolder : folder;
            IsGermanLanguage = isGermanLanguage;
            Version = version;
            // One archive per run, named after its start: "20240131_142501.bk".
            BackupFile = new Uri(Path.Combine(Folder, DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".bk"));
        }

        public Search From { get; }

        public string Folder { get; }

        public bool IsGermanLanguage { get; }

        public double Version { get; }

        public Uri BackupFile { get; }

        /// <summary>
        /// Null or empty: the archive takes the program's own password.
        /// </summary>
        public string UserDefinedPassword { get; set; }

        public bool HasBackup => File.Exists(BackupFile.LocalPath);

        /// <summary>
        /// Zips the files, each under its full path without the drive colon ("C:\Temp\a.tmp" as
        /// "C/Temp/a.tmp"), as UnzipHelper restores them. Returns the files that could not be read.
        /// </summary>
        internal List<string> Create(IEnumerable<string> files, IEnumerable<BadRegistryKey> registryKeys)
        {
            var failed = new List<string>();
            Directory.CreateDirectory(Folder);
            using (var zip = new ZipOutputStream(File.Create(BackupFile.LocalPath)))
            {
                zip.SetLevel(9);
                zip.Password = string.IsNullOrEmpty(UserDefinedPassword) ? ArchivePassword : UserDefinedPassword;
                foreach (var file in files)
                {
                    try
                    {
                        var content = File.ReadAllBytes(file);
                        zip.PutNextEntry(new ZipEntry(file.Replace(":", "").Replace('\\', '/').TrimStart('/')) { DateTime = File.GetLastWriteTime(file) });
                        zip.Write(content, 0, content.Length);
                        zip.CloseEntry();
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        failed.Add(file);
                    }
                }
            }

            var items = registryKeys.Select(key => new AbRegistryBackupItem(RegistryView.Default, GetHive(key.RegKeyPath),
                RegistryHives.GetRegistrySubkey(key.RegKeyPath), GetValueName(key), null)).ToList();
            new AbRegistryBackup().StartBackup(Folder, items, out var contextId);
            var registryFile = BackupFile.LocalPath + AbRegistryBackup.FileExtension;
            File.Delete(registryFile);
            File.Move(Path.Combine(Folder, contextId + AbRegistryBackup.FileExtension), registryFile);
            return failed;
        }

        /// <summary>
        /// The name of the value a key stands for, or null for a whole key.
        /// </summary>
        internal static string GetValueName(BadRegistryKey key) =>
            key.UIPath.Length > key.RegKeyPath.Length ? key.UIPath.Substring(key.RegKeyPath.Length + 1) : null;

        internal static RegistryHive GetHive(string registryPath)
        {
            switch (RegistryHives.GetRegistryHiveName(registryPath).ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE": return RegistryHive.LocalMachine;
                case "HKEY_CLASSES_ROOT": return RegistryHive.ClassesRoot;
                case "HKEY_USERS": return RegistryHive.Users;
                case "HKEY_CURRENT_CONFIG": return RegistryHive.CurrentConfig;
                default: return RegistryHive.CurrentUser;
            }
        }
    }
}
