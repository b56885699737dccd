/*
 * Builds a plain-text cleaning report from a Cleaner's protocol and writes it to disk. The
 * constructor does the content work up front. It fills _content with a heading, one summary line
 * per cleaned application and per-application details, and when cleaned keys are given it puts
 * their paths into _contentDetails. CreateReport later writes a header with counts and timestamps
 * read from the Cleaner, appends both lists, and saves the file with up to three attempts. All
 * labels come from TranslateLanguageRessource, so each format resource must accept the arguments
 * the code passes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using RegCleaner;
using WashAndGo.Api.Results.ResultTree;
using Protocol = WashAndGo.Api.Results.ResultTree.Protocol;

namespace WashAndGo.Api
{
    public class TextReport : ReportBase
    {
        private readonly Cleaner _cleaner;

        /// <summary>
        /// Report body lines in order: the overview, then the details, then the registry heading
        /// when keys were given.
        /// </summary>
        private readonly List<string> _content = new List<string>();

        /// <summary>
        /// Holds only the registry key paths. CreateReport writes them after _content and two blank
        /// lines, so they follow the registry heading.
        /// </summary>
        private readonly List<string> _contentDetails = new List<string>();

        private readonly bool _isGermanLanguage;
        /// <summary>
        /// May be null; null skips the registry section entirely.
        /// </summary>
        private readonly IEnumerable<BadRegistryKey> _cleanedKeys;

        public TextReport(Cleaner cleaner, bool isGermanLanguage, IEnumerable<BadRegistryKey> cleanedKeys)
        {
            _cleaner = cleaner;
            _cleanedKeys = cleanedKeys;
            _isGermanLanguage = isGermanLanguage;
            _content.Add(TranslateLanguageRessource("WashAndGo.Pdf.ExecClean") + ":");
            List<string> overview = new List<string>();
            // The overview runs first and throws if the cleaner, its protocol or its application
            // list is null. This also protects CreateDetails, which uses them without checks.
            CreateOverview(overview);
            foreach (string s in overview) _content.Add(s);
            _content.Add("");
            _content.Add("");
            _content.Add(TranslateLanguageRessource("WashAndGo.Pdf.DetailedReport") + ":");
            List<string> details = new List<string>();
            CreateDetails(details);

            foreach (string s in details) _content.Add(s);
            if (_cleanedKeys != null)
            {
                _content.Add("");
                _content.Add("");
                _content.Add(TranslateLanguageRessource("WashAndGo.Pdf.DeleteRegkey") + ":");
                List<string> registryContent = new List<string>();
                CreateRegistry(registryContent);
                foreach (string s in registryContent) _contentDetails.Add(s);
            }
        }

        private void CreateRegistry(List<string> registryContent)
        {
            registryContent.AddRange(_cleanedKeys.Select(k => k.RegKeyPath));
        }

        private void CreateOverview(List<string> overview)
        {
            if (overview == null)
                throw new ArgumentNullException(nameof(overview));
            if (_cleaner == null)
                throw new NullReferenceException("m_cleaner");
            if (_cleaner.CleaningProtocol == null)
                throw new NullReferenceException("m_cleaner.CleaningProtocol");
            if (_cleaner.CleaningProtocol.CleanedApplications == null)
                throw new NullReferenceException("m_cleaner.CleaningProtocol.CleanedApplications");

            // Applications are sorted by display name in the chosen language, the same order
            // CreateDetails uses.
            foreach (var application in _cleaner.CleaningProtocol.CleanedApplications.OrderBy(item => item.GetDisplayName(_isGermanLanguage)))
            {
                var langEntry = TranslateLanguageRessource("WashAndGo.Pdf.Traces");

                if (langEntry == null)
                    throw new NullReferenceException(nameof(langEntry));
                if (application.Name == null)
                    throw new NullReferenceException("app.Name");
                if (application.ChildNodes == null)
                    throw new NullReferenceException("app.ChildNodes");

                // The Traces format receives the display name and child node count. The size is
                // appended in KB, rounded to a whole number with group separators; for example, a
                // CleanDataSize of 1536000 gives 1,500KB under an English culture.
                overview.Add(
                    string.Format(langEntry, application.GetDisplayName(_isGermanLanguage),
                        application.ChildNodes.Count()) + " " +
                    $"{application.CleanDataSize / 1024f:N0}KB");
            }
        }

        private void CreateDetails(List<string> overview)
        {
            // An empty application list adds nothing to the details, not even headings.
            if (_cleaner.CleaningProtocol.CleanedApplications.Count() > 0)
                foreach (var application in _cleaner.CleaningProtocol.CleanedApplications.OrderBy(item =>
                    item.GetDisplayName(_isGermanLanguage)))
                {
                    // Unlike the overview, the size is passed as a raw float in KB, so the Traces2
                    // resource decides how it is formatted.
                    overview.Add(string.Format(
                        TranslateLanguageRessource("WashAndGo.Pdf.Traces2"),
                        application.GetDisplayName(_isGermanLanguage), application.ChildNodes.Count(),
                        application.CleanDataSize / 1024f));

                    var deletedDirectories = _cleaner.CleaningProtocol.GetDeletedDirectoriesForApplication(application);
                    var deletedFiles = _cleaner.CleaningProtocol.GetDeletedFilesForApplication(application);
                    var changedFiles = _cleaner.CleaningProtocol.GetChangedFilesForApplication(application);
                    var deletedRegistryKeys =
                        _cleaner.CleaningProtocol.GetDeletedRegistryKeysForApplication(application);

                    // The files heading appears only when there is at least one deleted directory,
                    // deleted file or changed file. All three are listed under that single heading
                    // in that order.
                    if (deletedDirectories.Count() > 0 || deletedFiles.Count() > 0 || changedFiles.Count() > 0)
                    {
                        overview.Add(TranslateLanguageRessource("WashAndGo.Pdf.FilesDir"));

                        foreach (var node in deletedDirectories)
                            overview.Add($"{node.Name}" + " " + GetStatusString(node));
                        foreach (var node in deletedFiles)
                            overview.Add($"{node.Name}" + " " + GetStatusString(node));
                        foreach (var node in changedFiles)
                            overview.Add($"{node.Name}" + " " + GetStatusString(node));

                        // A blank line separates the file list from the registry list that follows
                        // it.
                        if (deletedRegistryKeys.Count() > 0) overview.Add("");
                    }

                    if (deletedRegistryKeys.Count() > 0)
                    {
                        overview.Add(TranslateLanguageRessource("WashAndGo.Pdf.Regkey"));
                        foreach (var node in deletedRegistryKeys)
                            overview.Add($"{node.Name}" + " " + GetStatusString(node));
                    }
                }
        }

        private string GetStatusString(IResultTreeNode item)
        {
            // Maps the protocol status to a bracketed label. CHANGED_SUCCESS gets the EntrySkipped
            // label. UNDEFINED and any unlisted status give an empty string, which leaves a
            // trailing space on the line.
            if (_cleaner.CleaningProtocol.GetDeleteStatus(item) == Protocol.DeleteStatus.DELETE_SUCCESS)
                return "(" + TranslateLanguageRessource("WashAndGo.Pdf.EntryDeleted") + ")";
            if (_cleaner.CleaningProtocol.GetDeleteStatus(item) ==
                Protocol.DeleteStatus.MARKED_TO_BE_DELETED_AT_SYSTEM_START)
                return "(" + TranslateLanguageRessource("WashAndGo.Pdf.EntryDeletedOnReboot") + ")";
            if (_cleaner.CleaningProtocol.GetDeleteStatus(item) == Protocol.DeleteStatus.UNDEFINED)
                return "";
            if (_cleaner.CleaningProtocol.GetDeleteStatus(item) == Protocol.DeleteStatus.CHANGED_SUCCESS)
                return "(" + TranslateLanguageRessource("WashAndGo.Pdf.EntrySkipped") + ")";

            return "";
        }

        /// <summary>
        /// The content is written as plain text to the report file's LocalPath.
        /// </summary>
        public override void CreateReport(Uri reportFile, bool backupCreated, string version, bool cleaningAborted)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // CleanReport receives the current time as a DateTime. CleanEnd below reads the clock
            // again with a fixed day.month.year 24-hour pattern, so the two values can differ
            // slightly.
            stringBuilder.AppendLine(
                string.Format(TranslateLanguageRessource("WashAndGo.Pdf.CleanReport"), DateTime.Now));
            stringBuilder.AppendLine(TranslateLanguageRessource("WashAndGo.Pdf.Info"));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("");

            // The program name is the entry assembly's simple name, not the name of this library.
            var entryAssembly = Assembly.GetEntryAssembly();
            stringBuilder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.CleanProgram"),
                entryAssembly.GetName().Name));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.Version"), version));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.CleanEnd"),
                DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")));
            stringBuilder.AppendLine("");
            if (backupCreated)
                stringBuilder.AppendLine(TranslateLanguageRessource("WashAndGo.Pdf.BackupStatus1"));
            else
                stringBuilder.AppendLine(TranslateLanguageRessource("WashAndGo.Pdf.BackupStatus2"));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.DeletedRegkey"),
                _cleaner.DeletedRegistryKeyCount));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.TracesDeleted"),
                _cleaner.TracesToBeDeletedCount));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.DeletedFiles"),
                _cleaner.FilesDeletedCount));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.FreeMemory"),
                _cleaner.FileGarbageMegaBytes));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(string.Format(TranslateLanguageRessource("WashAndGo.Pdf.FreeMemory.Restart"),
                _cleaner.FileDeletedMegaBytes));
            // The aborted notice is added only when cleaning stopped early, after the megabyte
            // lines.
            if (cleaningAborted)
            {
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine(TranslateLanguageRessource("WashAndGo.Pdf.Aborted"));
            }

            stringBuilder.AppendLine();
            stringBuilder.AppendLine();
            foreach (string text in _content) stringBuilder.AppendLine(text);
            stringBuilder.AppendLine();
            stringBuilder.AppendLine();
            foreach (var text in _contentDetails) stringBuilder.AppendLine(text);
            // Writes up to three times, waiting five seconds after each of the first two failures.
            // A third failure throws with the last exception as inner. StreamWriter creates the
            // file or overwrites an existing one.
            int attempt;
            for (attempt = 1; attempt <= 3; attempt++)
            {
                try
                {
                    try
                    {
                        using (StreamWriter streamWriter = new StreamWriter(reportFile.LocalPath))
                        {
                            streamWriter.Write(stringBuilder.ToString());
                        }
                    }
                    catch (DirectoryNotFoundException)
                    {
                        // A missing folder is created and the write is retried within the same
                        // attempt. If that second write throws, the outer catch counts it as a
                        // failed attempt.
                        var folder = Path.GetDirectoryName(reportFile.LocalPath);
                        
                        Directory.CreateDirectory(folder);
                        using (StreamWriter streamWriter = new StreamWriter(reportFile.LocalPath))
                        {
                            streamWriter.Write(stringBuilder.ToString());
                        }
                    }
                }
                catch (Exception innerException)
                {
                    if (attempt < 3)
                    {
                        Thread.Sleep(5000);
                        continue;
                    }

                    throw new Exception("Can't save Protocol", innerException);
                }

                // Reached only after a successful write, which ends the retry loop.
                break;
            }
        }
    }
}
