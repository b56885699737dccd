using AbCommons.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Input;
using WashAndGo.Api.Helper;

namespace WashAndGo.Api
{
    /// <summary>
    /// Record of one cleanup run, stored as a serialized "*.wagcp" file and reloaded by FromPath or
    /// FromFile.
    /// </summary>
    public class CleanProtocol
    {
        public CleanProtocol()
        {
            // The view command is enabled only while the report path is set and the file is still
            // on disk.
            ViewProtocolCommand =
                new RelayCommand(
                    p => OpenZippedReport(),
                    o => PdfFileExists
                );
        }

        /// <summary>
        /// Kept as a Uri so that BackupFile can hand back the local path form.
        /// </summary>
        private Uri m_backupFile;

        /// <summary>
        /// Ruft den Backupdatei mit dem vollen Pfad ab.
        /// </summary>
        /// <value>
        /// Gibt die Backupdatei oder NULL zurück, wenn es
        /// keine gibt.
        /// </value>
        public String BackupFile
        {
            get
            {
                if (m_backupFile != null)
                {
                    return m_backupFile.LocalPath;
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    m_backupFile = null;
                }
                else
                {
                    // new Uri throws on a string that is not an absolute path or URI, so invalid
                    // input fails here and not later.
                    m_backupFile = new Uri(value);
                }
            }
        }

        public bool HasPdfFile
        {
            get { return !string.IsNullOrWhiteSpace(PdfFile); }
        }

        public string PdfFile { get; set; }

        public bool PdfFileExists
        {
            get { return HasPdfFile && File.Exists(PdfFile); }
        }

        public ICommand ViewProtocolCommand { get; }

        public string ProtocolFile { get; set; }

        public static event EventHandler CleanProtocolSaved;

        /// <summary>
        /// Öffnet den Bericht.
        /// </summary>
        public void OpenZippedReport()
        {
            OpenZippedReport(PdfFile);
        }

        /// <summary>
        /// Öffnet den Bericht.
        /// </summary>
        /// <param name="pathToZip">Pfad zur Zip Datei</param>
        public static void OpenZippedReport(string pathToZip)
        {
            ReportHelper.OpenReportFile(AbLogHelper.AbLogInstance.Instance, pathToZip);
        }

        /// <summary>
        /// Speicher ZeitWann der Cleaning-Prozess stattgefunden hat.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Speichert die Anzahl der gelöschten Spuren.
        /// </summary>
        public long TracesCount { get; set; }

        /// <summary>
        /// Speichert die Anzahl der gesäuberten MB.
        /// </summary>
        public long FileGarbageMegaBytes { get; set; }

        /// <summary>
        /// Gibt einen wert ob es ein Backup gibt oder nicht.
        /// </summary>
        public bool HasBackup
        {
            get { return BackupFile != null; }
        }

        /// <summary>
        /// Ruft einen Wert ab, der true zurückgibt, wenn der Nutzer das Passwort
        /// für das Backup selbst eingegeben hat und kein generiertes WashAndGo Passwort
        /// verwendet wird. Dann muss beim Rücksetzen des Backups das Passwort abgefragt
        /// werden.
        /// </summary>
        public bool HasUserDefinedPassword { get; set; }

        /// <summary>
        /// Creates the folder if it is missing, so a first run yields an empty list. Unreadable
        /// files are skipped one by one, and any other failure is logged and gives back whatever
        /// was read so far.
        /// </summary>
        public static List<CleanProtocol> FromPath(Uri dir)
        {
            var list = new List<CleanProtocol>();
            try
            {
                Directory.CreateDirectory(dir.LocalPath);
                foreach (var file in Directory.GetFiles(dir.LocalPath, "*.wagcp"))
                {
                    try
                    {
                        // A file that fails to parse is left out without a log entry, so a
                        // protocol still being written does not break the listing.
                        list.Add(FromFile(new Uri(file)));
                    }
                    catch
                    {
                        //ignored if not readable (probably currently written)
                    }
                }
            }
            catch (Exception e)
            {
                AbLogHelper.AbLogInstance.Instance?.Info($"Suppressed error reading protocols from {dir}.", e);
            }

            return list;
        }

        public static CleanProtocol FromFile(Uri file)
        {
            var cp=(CleanProtocol) SerializationHelper.Deserialize(typeof (CleanProtocol), File.ReadAllText(file.LocalPath));
            // File.Exists returns false for null, so a protocol without a backup also ends up with
            // a null BackupFile.
            if (!File.Exists(cp.BackupFile))
                cp.BackupFile = null;//safety
            return cp;
        }

        /// <summary>
        /// Gibt ein Commandobjekt zurück, mit dem das
        /// gespeicherte Backup zurückgesetzt werden kann.
        /// </summary>
        public Restore Restore()
        {
            // When there is no backup this passes null.
            return new Restore(m_backupFile, AbLogHelper.AbLogInstance.Instance);
        }

        /// <summary>
        /// Löscht das Backup, falls ein Backup existiert. Andernfalls
        /// passiert nichts, bzw. wird kein Fehler geworfen.
        /// In jedem Fall wird <see cref="HasBackup"/> anschließend
        /// false.
        /// </summary>
        public void DeleteBackup()
        {
            // The path is only reset after the delete succeeds; if File.Delete throws, HasBackup
            // stays true.
            if (HasBackup)
            {
                File.Delete(m_backupFile.LocalPath);
                BackupFile = null;
            }
        }

        public void DeleteReport()
        {
            if (HasPdfFile)
            {
                File.Delete(PdfFile);
                PdfFile = null;
            }
        }

        /// <summary>
        /// Speichert die komplette Protokolldatei.
        /// </summary>
        /// <returns>Referenz auf neues Protokoll mit der gespeicherten Datei.</returns>
        public Uri Save()
        {
            try
            {
                if (File.Exists(ProtocolFile))
                {
                    File.Delete(ProtocolFile);
                }
            }
            catch (Exception)
            {
                // A single retry after five seconds covers a file held briefly by another reader.
                // If the delete still fails, the write below replaces the old content.
                Thread.Sleep(5000);
                if (File.Exists(ProtocolFile))
                {
                    try
                    {
                        File.Delete(ProtocolFile);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
           
            try
            {
                File.WriteAllText(ProtocolFile, SerializationHelper.Serialize(this));
            }
            catch
            {
                // After the first failure, the user is asked after every further failure whether
                // to retry. With no message box service, the answer counts as "no" and saving
                // stops.
                Thread.Sleep(5000);
                var savedProtocolFile = false;
                do
                {
                    savedProtocolFile = true;
                    try
                    {
                        File.WriteAllText(ProtocolFile, SerializationHelper.Serialize(this));
                    }
                    catch (Exception e)
                    {
                        var retrySaveFile =
                            MessageBoxHelper.MessageBoxServiceHelper.Instance?.Show("WashAndGo.Dialog.CouldNotSave.Title",
                                "WashAndGo.Dialog.CouldNotSaveProtocol.DescTemplate", null,
                                System.Windows.MessageBoxButton.YesNo,
                                MessageBoxHelper.MessageBoxFlag.Question, null, null, e.Message) ?? false ;
                        if (retrySaveFile)
                        {
                            savedProtocolFile = false;
                        }
                        else
                        {
                            // Giving up leaves the protocol unsaved, but the saved event below
                            // still fires and the path is still returned.
                            break;
                        }
                    }
                } while (savedProtocolFile == false);
            }

            // Copying the static event to a local avoids a race with a subscriber leaving between
            // the null check and the call.
            var handler = CleanProtocolSaved;
            handler?.Invoke(this, null);

            return new Uri(ProtocolFile);
        }
    }
}
