/*
 * Deletes aged log and backup files from two application folders, then trims the backup folder to
 * a configured total size. CleanupBackupsAndLogs is the only public entry point. It runs the log
 * pass before the backup pass, and each pass catches its own exceptions, so a failure in one never
 * stops the other. Age is judged by file creation time against a cutoff taken from the current
 * local time. Each file deletion is attempted on its own, so one file that cannot be deleted does
 * not abort the rest.
 */
using AbCommons.Helper;
using AbLog.Commons.Interfaces;
using System;
using System.IO;
using System.Linq;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Model.Enums;

namespace WashAndGo.Helper
{
    public static class DirectoryCleaner
    {
        /// <summary>
        /// The log argument may be null; every logging call uses the null-conditional operator, so
        /// cleanup then runs silently.
        /// </summary>
        public static void CleanupBackupsAndLogs(IAbLog log)
        {
            log?.Info("Start deleting log-files");
            CleanLogFolder(log);
            log?.Info("Finished deleting log-files");

            log?.Info("Start deleting backup-files");
            CleanBackupFolder(log);
            log?.Info("Finished deleting backup-files");
        }

        private static void CleanLogFolder(IAbLog log)
        {
            try
            {
                // Only files ending in .log in this subfolder of the local application data folder
                // are touched, with a fixed two-month cutoff; a missing folder is skipped rather
                // than created.
                var processLogDirectory = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(AbDefault.AbstractApplication.AppInformation), "CleaningProcessLogs");
                if (Directory.Exists(processLogDirectory))
                {
                    DeleteByPostfix(DateTime.Now.AddMonths(-2), processLogDirectory, ".log", log);
                }
            }
            catch (Exception e)
            {
                log?.Error("Error while cleaning cleaning log folder", e);
            }
        }

        private static void CleanBackupFolder(IAbLog log)
        {
            try
            {
                if (Directory.Exists(App.Settings.BackupDirectory))
                {
                    // Only .bk archives follow the user's keep-time setting; the companion files
                    // below always use the two-month cutoff.
                    var deleteTime = GetDeleteTime();
                    var fixedDeleteTime = DateTime.Now.AddMonths(-2);

                    DeleteByPostfix(deleteTime, App.Settings.BackupDirectory, ".bk", log);
                    DeleteByPostfix(fixedDeleteTime, App.Settings.BackupDirectory, ".wagcp", log);
                    DeleteByPostfix(fixedDeleteTime, App.Settings.BackupDirectory, ".bk.pdf.zip", log);
                    DeleteByPostfix(fixedDeleteTime, App.Settings.BackupDirectory, ".bk.txt.zip", log);
                    DeleteByPostfix(fixedDeleteTime, App.Settings.BackupDirectory, ".bk.wgreg", log);
                    // The size cap runs last, so it counts only the .bk archives that survived the
                    // age-based deletion above.
                    DeleteOldestBackupsOverSize(App.Settings.BackupDirectory, App.Settings.SelectedMaxBackupSize, log);
                }
            }
            catch (Exception e)
            {
                log?.Error("Error while cleaning backup folder", e);
            }
        }

        private static DateTime GetDeleteTime()
        {
            var now = DateTime.Now;

            // Example: TwoWeeks evaluated at noon gives noon fourteen days earlier, and a file
            // created before that moment is deleted; any value without its own case falls back to
            // two months.
            switch (App.Settings.SelectedKeepFileTime)
            {
                case KeepFileTime.Week:
                    return now.AddDays(-7);

                case KeepFileTime.TwoWeeks:
                    return now.AddDays(-14);

                case KeepFileTime.ThreeWeeks:
                    return now.AddDays(-21);

                case KeepFileTime.FourWeeks:
                    return now.AddDays(-28);

                default:
                    return now.AddMonths(-2);
            }
        }

        /// <summary>
        /// Deletes the oldest archives while the archives in the folder together are larger than
        /// the chosen size; Unlimited deletes none.
        /// </summary>
        private static void DeleteOldestBackupsOverSize(string folder, MaxBackupSize maxBackupSize, IAbLog log)
        {
            // gigaBytes is a long, so the byte limit below is computed in 64-bit arithmetic; for
            // TwoGB it is 2 * 1024 * 1024 * 1024 = 2147483648, which would not fit in a 32-bit
            // int.
            long gigaBytes;
            switch (maxBackupSize)
            {
                case MaxBackupSize.OneGB: gigaBytes = 1; break;
                case MaxBackupSize.TwoGB: gigaBytes = 2; break;
                case MaxBackupSize.FiveGB: gigaBytes = 5; break;
                case MaxBackupSize.TenGB: gigaBytes = 10; break;
                default: return;
            }

            // Sorting by creation time puts the oldest archive first, so deletion proceeds from
            // oldest to newest.
            var archives = new DirectoryInfo(folder).GetFiles("*.bk").OrderBy(file => file.CreationTime).ToList();
            var size = archives.Sum(file => file.Length);
            // TakeWhile is evaluated lazily for each element and reads the captured size, which
            // drops after each deletion, so the loop stops as soon as the total fits. Example:
            // with a 2 GB cap and archives of 1.5, 1.0 and 0.8 GB (3.3 GB in all), the oldest is
            // deleted, 1.8 GB remains, and the next check ends the loop. If a deletion throws,
            // size is not reduced and the next archive is tried.
            foreach (var archive in archives.TakeWhile(file => size > gigaBytes * 1024 * 1024 * 1024))
            {
                try
                {
                    log?.Info($"Backups are larger than {maxBackupSize}, removing file '{archive.FullName}'");
                    archive.Delete();
                    size -= archive.Length;
                }
                catch (Exception e)
                {
                    log?.Error($"Error while removing file '{archive.FullName}'", e);
                }
            }
        }

        private static void DeleteByPostfix(DateTime datetime, string folder, string postfix, IAbLog log)
        {
            if (Directory.Exists(folder))
            {
                var files = Directory.GetFiles(folder, $"*{postfix}");
                if (files.Length > 0)
                {
                    log?.Info($"Looking for {postfix}-files older than {datetime} in {folder}...");
                }

                foreach (var filename in files)
                {
                    var fileInfo = new FileInfo(filename);
                    // The comparison is strict, so a file created exactly at the cutoff instant is
                    // kept.
                    if (fileInfo.CreationTime < datetime)
                    {
                        try
                        {
                            log?.Info($"Trying to remove file '{filename}'");
                            fileInfo.Delete();
                            log?.Info($"Successfully removed file '{filename}'");
                        }
                        catch (Exception e)
                        {
                            log?.Error($"Error while removing file '{filename}'", e);
                        }
                    }
                }
            }
        }
    }
}
