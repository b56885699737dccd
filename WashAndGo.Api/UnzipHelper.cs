/*
 * Works on one plain or password-protected ZIP archive through SharpZipLib's forward-only
 * ZipInputStream. It can count entries, find entries by name, extract all entries or one entry,
 * and zip a single file. Each read method reopens the archive from the constructor's Uri, so calls
 * share no stream state. Restore writes under a destination folder or, without one, turns the
 * first name segment into a drive letter, and it prefixes targets with the long-path marker.
 * Entries that fail are recorded in NotRestoredFiles and also copied to CanNotRestoreFolder when
 * that is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AbLog.Commons.Interfaces;
using ICSharpCode.SharpZipLib.Zip;

namespace WashAndGo.Api
{
    public class UnzipHelper
    {
        /// <summary>
        /// Receives the zero-based index of the entry about to be processed.
        /// </summary>
        public delegate void OffsetChanged(object sender, int offset);

        private readonly IAbLog _log;

        /// <summary>
        /// Assigned to every input stream before reading. The default empty string is passed
        /// unchanged.
        /// </summary>
        private readonly string _password;
        private readonly Uri _file;

        /// <summary>
        ///     Quelldatei
        /// </summary>
        /// <param name="log">Angabe des Logs, falls Fehler in der Zip-Datein sind.</param>
        /// <param name="file">Zip-Datei</param>
        /// <param name="password">Zip-Passwort</param>
        public UnzipHelper(IAbLog log, Uri file, string password = "")
        {
            _log = log;
            _file = file;
            _password = password;
            // IgnoreList starts empty, so Restore can query it without a null check.
            // NotRestoredFiles stays null until Restore runs.
            IgnoreList = new List<string>();
        }

        /// <summary>
        ///     Pfad des Ordners, der erstellt wird, wenn die Datei nicht geöffnet werden kann.
        /// </summary>
        public DirectoryInfo CanNotRestoreFolder { get; set; }

        /// <summary>
        ///     Liste von Dateinamen, die sich in der Zip-Datei befinden, aber nicht extrahiert
        ///     werden sollen.
        /// </summary>
        public List<string> IgnoreList { get; set; }

        /// <summary>
        ///     Die in der Datei enthaltenen und nicht wiederhergestellten Dateien, wenn die Funktion
        ///     Restore() aufgerufen wird.
        /// </summary>
        public List<string> NotRestoredFiles { get; set; }

        /// <summary>
        ///     Liefert die Anzahl der Dateien, die sich in dem Archiv befinden.
        /// </summary>
        /// <returns>Anzahl der im Zip befindlichen Dateien.</returns>
        public int GetFilesCount()
        {
            // Counts every entry, directories included. Any exception, such as a missing file, is
            // swallowed, and the count reached so far is returned, which may be 0.
            int fileCount = 0;
            try
            {
                using (ZipInputStream zipInputStream =
                       new ZipInputStream(File.Open(_file.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read)))
                {
                    zipInputStream.Password = _password;
                    while (zipInputStream.GetNextEntry() != null)
                        fileCount++;
                }
            }
            catch
            {
            }

            return fileCount;
        }

        /// <summary>
        ///     Liefert anhand eines als Parameter übergeben Dateinamen die entsprechenden Dateien,
        ///     welche sich in der im Konstruktor übergebenen Zip-Datei befinden.
        /// </summary>
        /// <param name="filter">Filter für den Dateinamen</param>
        /// <returns>Liste von Zip-Einträgen.</returns>
        public List<ZipEntry> GetFilesByName(string filter)
        {
            List<ZipEntry> zipEntryList = new List<ZipEntry>();
            try
            {
                using (ZipInputStream zipInputStream =
                       new ZipInputStream(File.Open(_file.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read)))
                {
                    zipInputStream.Password = _password;
                    ZipEntry nextEntry;
                    while ((nextEntry = zipInputStream.GetNextEntry()) != null)
                    {
                        // Matches the file-name part case-insensitively by substring; for example,
                        // filter "log" matches "Changelog.txt". An empty filter matches every file
                        // entry. On error, the entries collected so far are returned.
                        if (nextEntry.IsFile && Path.GetFileName(nextEntry.Name).ToLower().Contains(filter.ToLower()))
                            zipEntryList.Add(nextEntry);
                    }
                }
            }
            catch
            {
            }

            return zipEntryList;
        }

        public string Restore(ref bool running, bool overwrite = false, OffsetChanged eventHandler = null)
        {
            // A null destination makes Restore place every entry at the drive path encoded in its
            // name.
            return Restore(null, ref running, overwrite, eventHandler);
        }

        /// <summary>
        ///     Stellt die im Konstruktor als Quelle angegebenen Datei wieder her.
        /// </summary>
        /// <param name="destinationPath">Wiederherstellungspfad, wenn null/Empty wird der komplette Zipinhalt wiederhergestellt</param>
        /// <param name="overwrite">Bereits vorhandene Dateien werden überschrieben.</param>
        /// <returns>Falls nicht Wiederhergestellt werden konnte, gibt die Funktion den Dateinamen zurück.</returns>
        public string Restore(string destinationPath, ref bool running, bool overwrite = false,
            OffsetChanged eventHandler = null)
        {
            // Reset on each call, so it reflects only the latest restore.
            NotRestoredFiles = new List<string>();
            string fileName = null;
            using (ZipInputStream zipInputStream =
                   new ZipInputStream(File.Open(_file.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                zipInputStream.Password = _password;
                // Adds a trailing backslash so that entry names join the destination as a subpath.
                if (!string.IsNullOrWhiteSpace(destinationPath) && !destinationPath.EndsWith("\\"))
                    destinationPath += "\\";
                ZipEntry nextEntry;
                int fileNumber = 0;
                // The caller stops extraction by setting running to false. It is checked after the
                // next entry has been read and before that entry is processed.
                while ((nextEntry = zipInputStream.GetNextEntry()) != null && running)
                {
                    // fileName holds the last entry name reached, and the method returns it. It
                    // stays null when no entry was processed.
                    fileName = nextEntry.Name;
                    try
                    {
                        if (eventHandler != null)
                            eventHandler(this, fileNumber);

                        // Ignored entries are matched by exact, case-sensitive full name and are
                        // skipped without being read.
                        if (IgnoreList.IndexOf(nextEntry.Name) == -1)
                        {
                            // The ArgumentException is caught below and only logged, so the
                            // rejected entry is skipped and extraction continues.
                            if (!IsRelativeEntryName(nextEntry.Name))
                                throw new ArgumentException("Invalid entry name: " + nextEntry.Name);
                            string targetFile = string.Empty;
                            string targetFolder = string.Empty;
                            string entryFileName = Path.GetFileName(nextEntry.Name);
                            if (!string.IsNullOrWhiteSpace(destinationPath))
                            {
                                targetFolder = destinationPath + Path.GetDirectoryName(nextEntry.Name);
                                targetFile = destinationPath + nextEntry.Name;
                            }
                            else
                            {
                                var entryPath = nextEntry.Name;
                                int index = entryPath.IndexOf('/');
                                if (index != -1)
                                {
                                    entryPath = entryPath.Insert(index, ":");
                                    targetFolder = Path.GetDirectoryName(entryPath);
                                    targetFile = entryPath;
                                }
                                else
                                    entryFileName = string.Empty;
                            }

                            // Both paths are converted to extended-length form. The \\?\ prefix
                            // needs an absolute path, so destinationPath must be absolute.
                            targetFile = ConvertPathToLongPath(targetFile);
                            targetFolder = ConvertPathToLongPath(targetFolder);
                            // Existing files are kept unless overwrite is set. Entries with an
                            // empty file name, such as directory entries ending in /, are not
                            // written.
                            if (!string.IsNullOrWhiteSpace(entryFileName) &&
                                (overwrite || !File.Exists(targetFile)))
                                try
                                {
                                    if (!string.IsNullOrWhiteSpace(targetFolder))
                                        Directory.CreateDirectory(targetFolder);
                                    using (FileStream fileStream = File.Create(targetFile))
                                    {
                                        int bytesRead;
                                        var buffer = new byte[2048];
                                        // After GetNextEntry, reading the ZipInputStream yields
                                        // only the current entry's data and returns 0 at its end.
                                        while ((bytesRead = zipInputStream.Read(buffer, 0, buffer.Length)) > 0)
                                            fileStream.Write(buffer, 0, bytesRead);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The attempted target path is recorded even when the fallback
                                    // copy below succeeds.
                                    NotRestoredFiles.Add(targetFile);
                                    if (CanNotRestoreFolder != null)
                                    {
                                        try
                                        {
                                            // The fallback keeps the entry's relative name under
                                            // CanNotRestoreFolder and continues reading the same
                                            // entry stream.
                                            targetFile = ConvertPathToLongPath(Path.Combine(CanNotRestoreFolder.FullName,
                                                nextEntry.Name));
                                            Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
                                            using (FileStream fileStream = File.Create(targetFile))
                                            {
                                                int bytesRead;
                                                var buffer = new byte[2048];
                                                while ((bytesRead = zipInputStream.Read(buffer, 0,
                                                           buffer.Length)) > 0)
                                                    fileStream.Write(buffer, 0, bytesRead);
                                            }
                                        }
                                        catch (Exception copyException)
                                        {
                                            _log?.Error("Could not extract file (#1) " + fileName, copyException);
                                        }
                                    }

                                    // Only an exception whose message is exactly "Invalid
                                    // password" is rethrown. Unless its type is one of the two
                                    // caught below, it leaves Restore and stops extraction.
                                    if (ex.Message.Equals("Invalid password"))
                                        throw;
                                }
                        }
                    }
                    catch (ArgumentException argumentException)
                    {
                        // The error is logged and the entry skipped; the loop then moves on to the
                        // next entry.
                        if (fileName == null)
                            fileName = string.Empty;
                        _log?.Error("Could not extract file (#2) " + fileName, argumentException);
                    }
                    catch (PathTooLongException pathTooLongException)
                    {
                        if (fileName == null)
                            fileName = string.Empty;
                        _log?.Error("Could not extract file " + fileName, pathTooLongException);
                    }

                    // Counts every entry reached, whether ignored or failed, so the progress
                    // offset stays equal to the entry index.
                    fileNumber++;
                }
            }

            return fileName;
        }

        private static string ConvertPathToLongPath(string filePath)
        {
            // Example: C:/tmp/a.txt becomes \\?\C:\tmp\a.txt.
            return "\\\\?\\" + filePath.Replace("/", "\\");
        }

        private static bool IsRelativeEntryName(string entryName)
        {
            // Rooted names such as \x or C:\x are refused.
            if (Path.IsPathRooted(entryName))
                return false;
            foreach (string segment in entryName.Split('/', '\\'))
            {
                // Refuses segments of two or more characters made only of dots and spaces, such as
                // "..". A single "." passes, and so do empty segments from doubled slashes.
                if (segment.Length > 1 && segment.TrimEnd('.', ' ').Length == 0)
                    return false;
            }

            return true;
        }

        public bool RestoreFile(string fileToRestore, string destinationPath)
        {
            bool result = false;
            // Unlike Restore, a destination is required here, and paths are joined with
            // Path.Combine without the long-path prefix.
            if (string.IsNullOrWhiteSpace(destinationPath))
                throw new ArgumentNullException(nameof(destinationPath), "Parameter is null");


            using (ZipInputStream zipInputStream =
                   new ZipInputStream(File.Open(_file.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                zipInputStream.Password = _password;
                ZipEntry nextEntry;
                int fileNumber = 0;
                while ((nextEntry = zipInputStream.GetNextEntry()) != null)
                {
                    // Matches the exact, case-sensitive entry name. An unsafe name is never
                    // extracted, and the method then returns false.
                    if (fileToRestore.Equals(nextEntry.Name) && IsRelativeEntryName(nextEntry.Name))
                    {
                        string destinationFile = string.Empty;
                        string destinationPathDir = string.Empty;
                        string entryFileName = Path.GetFileName(nextEntry.Name);

                        destinationPathDir = Path.Combine(destinationPath, Path.GetDirectoryName(nextEntry.Name));
                        destinationFile = Path.Combine(destinationPath, nextEntry.Name);

                        // The folder is created before the file-name check, so a matching
                        // directory entry only creates folders and returns false.
                        Directory.CreateDirectory(destinationPathDir);
                        if (!string.IsNullOrWhiteSpace(entryFileName))
                            try
                            {
                                using (FileStream fileStream = File.Create(destinationFile))
                                {
                                    int bytesRead;
                                    var buffer = new byte[2048];
                                    while ((bytesRead = zipInputStream.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        fileStream.Write(buffer, 0, bytesRead);
                                    }

                                    result = true;
                                    // Stops at the first successful write and leaves the rest of
                                    // the archive unread. A write error is swallowed and the
                                    // search continues with later entries.
                                    break;
                                }
                            }
                            catch
                            {
                            }
                    }

                    fileNumber++;
                }

                return result;
            }
        }

        /// <summary>
        ///     Komprimiert eine Datei in ein einzelnes Zip-Archiv
        /// </summary>
        /// <param name="path">Dateiname</param>
        public static void FileToZip(string path)
        {
            // Writes path.zip next to the source at compression level 9, holding the whole source
            // in memory, and then deletes the source.
            ZipOutputStream zipOutputStream =
                new ZipOutputStream(File.Create(string.Format("{0}.zip", path)));
            zipOutputStream.SetLevel(9);
            byte[] buffer;
            using (FileStream fileStream = File.OpenRead(path))
            {
                buffer = new byte[fileStream.Length];
                fileStream.Read(buffer, 0, buffer.Length);
            }

            ZipEntry entry = new ZipEntry(Path.GetFileName(path));
            zipOutputStream.PutNextEntry(entry);
            zipOutputStream.Write(buffer, 0, buffer.Length);
            zipOutputStream.Finish();
            zipOutputStream.Close();
            try
            {
                // If deletion fails, the method waits three seconds and tries once more. A second
                // failure is ignored, which leaves both the source and the zip in place.
                File.Delete(path);
            }
            catch
            {
                System.Threading.Thread.Sleep(3000);
                try
                {
                    File.Delete(path);
                }
                catch
                {
                }
            }
        }
    }
}
