/*
 * Keeps a record of one cleaning run as a serialized ".wagcp" file and reads such records back.
 * Create fills in a version 2 record, links it to a backup file and a report in the same folder,
 * and writes it through Save. FromPath collects the records in a folder by calling FromFile on
 * each file and skips any that fail to load. Save replaces an existing file of the same name,
 * retries after a pause if writing fails, and raises the static CleanProtocolSaved event.
 */
using AbLog.Commons.Interfaces;
using MessageBoxHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;

namespace WashAndGo.Api.Model
{
    public class CleanProtocol
    {
        public CleanProtocol()
        {
        }
        /// <summary>
        /// Raised at the end of every Save call, with the protocol as sender and null event args,
        /// even when the user has declined further write retries.
        /// </summary>
        public static event EventHandler CleanProtocolSaved;

        /// <summary>
        /// Version 2: BackupFile is a file name, not a path
        /// </summary>
        public int Version { get; set; } = 1;

        /// <summary>
        /// In version 2 this is a file name resolved against the protocol's folder; in any other
        /// version it is used as a path as given. FromFile and Create set it to null when the
        /// backup cannot be found.
        /// </summary>
        public string BackupFile { get; set; }
        public long FileDeletedMegaBytes { get; set; }
        public long FileGarbageMegaBytes { get; set; }
        public bool HasUserDefinedPassword { get; set; }

        /// <summary>
        /// A report name relative to the folder, or an empty string when GetReportFileName found no
        /// report.
        /// </summary>
        public string PdfFile { get; set; }
        public string ProtocolFile { get; set; }
        public DateTime Time { get; set; }
        public long TracesCount { get; set; }

        /// <summary>
        /// Creating the folder first means a missing folder yields an empty list instead of an
        /// error. If listing the folder fails, the failure is logged as info and an empty list is
        /// returned.
        /// </summary>
        public static List<CleanProtocol> FromPath(string dir, IAbLog log)
        {
            List<CleanProtocol> protocols = new List<CleanProtocol>();

            try
            {
                Directory.CreateDirectory(dir);
                var protocolFiles = Directory.GetFiles(dir, "*.wagcp");
                foreach (var protocolFile in protocolFiles)
                {
                    try
                    {
                        protocols.Add(FromFile(new Uri(protocolFile)));
                    }
                    catch
                    {
                        //ignore entry
                    }
                }
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.Info($"Suppressed error reading protocols from {dir}.", ex); // ignore
                }
            }

            return protocols;
        }

        public static CleanProtocol FromFile(Uri file)
        {
            CleanProtocol newProtocol = (CleanProtocol)SerializationHelper.Deserialize(typeof(CleanProtocol), File.ReadAllText(file.LocalPath));
            string parentPath = Path.GetDirectoryName(file.LocalPath);

            if (!String.IsNullOrWhiteSpace(newProtocol.BackupFile))
            {
                // Version 2 stores only the name, so it is combined with the folder of the .wagcp
                // file. For example, BackupFile "b.zip" in folder P is checked as P\b.zip.
                if (!File.Exists(newProtocol.Version == 2 ? Path.Combine(parentPath, newProtocol.BackupFile) : newProtocol.BackupFile))
                {
                    newProtocol.BackupFile = null;
                }
            }

            return newProtocol;
        }

        /// <summary>
        /// Any exception, such as one from Path.Combine with a null name, is logged as an error and
        /// null is returned instead of a protocol.
        /// </summary>
        public static CleanProtocol Create(IAbLog log, string directory, string backupFileName,
            bool backupHasUserDefinedPassword, long fileGarbageMegaBytes, long fileDeletedMegaBytes, long tracesToBeDeletedCount)
        {
            try
            {
                CleanProtocol newProtocol = new CleanProtocol();
                newProtocol.Version = 2;

                if (File.Exists(Path.Combine(directory, backupFileName)))
                {
                    newProtocol.BackupFile = backupFileName;
                }
                else
                {
                    if (log != null)
                    {
                        log.Warn($"Could not find backup file '{backupFileName}' in directory '{directory}'");
                    }
                    newProtocol.BackupFile = null;
                }

                // A backup named "x" gives "x.wagcp", which matches the pattern FromPath searches
                // for.
                newProtocol.ProtocolFile = $"{backupFileName}.wagcp";
                newProtocol.HasUserDefinedPassword = backupHasUserDefinedPassword;
                newProtocol.FileDeletedMegaBytes = fileDeletedMegaBytes;
                newProtocol.FileGarbageMegaBytes = fileGarbageMegaBytes;
                newProtocol.TracesCount = tracesToBeDeletedCount;
                newProtocol.PdfFile = GetReportFileName(directory, backupFileName);
                newProtocol.Time = DateTime.Now;

                // Save raises CleanProtocolSaved before Create returns.
                newProtocol.Save(directory);

                return newProtocol;
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.Error("Error while creating new cleaning protocol", ex);
                }
                return null;
            }
        }

        /// <summary>
        /// The old file is deleted first because AppendAllText would otherwise add the new content
        /// after the old. A failed delete is retried once after five seconds, and a second failure
        /// is ignored.
        /// </summary>
        public Uri Save(string directory)
        {
            string fullPath = Path.Combine(directory, ProtocolFile);

            try
            {
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                }
            }
            catch (Exception)
            {
                Thread.Sleep(5000);
                if (File.Exists(fullPath))
                {
                    try
                    {
                        File.Delete(fullPath);
                    }
                    catch
                    { }
                }
            }
            try
            {
                File.AppendAllText(fullPath, SerializationHelper.Serialize(this));
            }
            catch
            {
                Thread.Sleep(5000);
                // After each further failure, the user is shown a Yes/No dialog. Only a true
                // result (Yes) retries; No, cancel, or a missing dialog service (null) ends the
                // loop without saving.
                bool success;
                do
                {
                    success = true;
                    try
                    {
                        File.AppendAllText(fullPath, SerializationHelper.Serialize(this));
                    }
                    catch (Exception ex)
                    {
                        if (MessageBoxServiceHelper.Instance?.Show(
                            "WashAndGo.Dialog.CouldNotSave.Title",
                            "WashAndGo.Dialog.CouldNotSaveProtocol.DescTemplate",
                            null,
                            MessageBoxButton.YesNo,
                            MessageBoxFlag.ButtonCancel,
                            null,
                            null,
                            ex.Message) == true)
                        {
                            success = false;
                        }
                        else
                            break; // exit loop
                    }
                }
                while (!success);
            }

            CleanProtocolSaved?.Invoke(this, null);

            return new Uri(fullPath);
        }

        /// <summary>
        /// Prefers "name.pdf.zip", falls back to "name.txt.zip", and returns an empty string when
        /// neither exists in the directory.
        /// </summary>
        private static string GetReportFileName(string directory, string fileName)
        {
            string newReportFile = String.Format("{0}.pdf.zip", fileName);
            if (File.Exists(Path.Combine(directory, newReportFile)))
            {
                return newReportFile;
            }
            string oldReportFile = String.Format("{0}.txt.zip", fileName);
            if (File.Exists(Path.Combine(directory, oldReportFile)))
            {
                return Path.GetFileName(oldReportFile);
            }

            return "";
        }
    }
}
