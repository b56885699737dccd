using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using AbLog.Commons.Interfaces;
using ChuckCore.Model;
using ChuckCore.Model.Results;
using Microsoft.Win32;
using RegCleaner;
using WashAndGo.Api.Model;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Api.Results.ResultTree.Protocol;

namespace WashAndGo.Api
{
    /// <summary>
    /// Cleans what a search found for one cleaning mode: backs up the files and registry entries
    /// (when asked), deletes them, and keeps the outcome for the protocol, the report and the
    /// statistics.
    /// </summary>
    public class Cleaner : ProgressItemCancelable
    {
        private readonly CleaningInput _input;
        private readonly bool _createBackup;
        /// <summary>
        /// Volatile, so a Cancel issued on another thread is seen by the loops in Worker without
        /// delay.
        /// </summary>
        private volatile bool _cancelled;

        public Cleaner(IAbLog log, CleaningInput input, Backup backup, bool createBackup) : base(log)
        {
            _input = input;
            Backup = backup;
            _createBackup = createBackup;
        }

        public Backup Backup { get; }

        public ICleaningProtocol CleaningProtocol { get; private set; }

        /// <summary>
        /// The registry entries that were removed.
        /// </summary>
        public List<BadRegistryKey> CleanedKeys { get; } = new List<BadRegistryKey>();

        public CleaningResultValueObject Result { get; } = new CleaningResultValueObject();

        public long TracesToBeDeletedCount { get; private set; }

        /// <summary>
        /// The files and registry entries handled so far, against TracesToBeDeletedCount.
        /// </summary>
        public long CurrentOffset { get; private set; }

        public long FilesDeletedCount { get; private set; }

        public long DeletedRegistryKeyCount => CleanedKeys.Count;

        /// <summary>
        /// Size of the files selected for cleaning.
        /// </summary>
        public long FileGarbageMegaBytes { get; private set; }

        /// <summary>
        /// Size of the files deleted.
        /// </summary>
        public long FileDeletedMegaBytes { get; private set; }

        public bool Cancelled => _cancelled;

        public override void Cancel()
        {
            _cancelled = true;
        }

        protected override void Worker()
        {
            var start = DateTime.Now;
            var search = Backup.From;
            // The file test lowercases each path before the lookup, so category Items must hold
            // lower-case paths to match.
            var selected = new HashSet<string>(_input.CleaningModeResult.CleaningCategoryResults.Where(category => category.IsSelected).SelectMany(category => category.Items));
            bool IsSelected(FileState state) => !state.DeletePrevented && selected.Contains(state.FileName.ToLowerInvariant());
            // Only the backup group goes into the archive; files from the delete group are deleted
            // without a backup.
            var backupStates = search.SearchResults.GetFileStates(ResultFunctions.BACKUP_GROUP_NAME).Where(IsSelected).ToList();
            var files = backupStates.Concat(search.SearchResults.GetFileStates(ResultFunctions.DELETE_GROUP_NAME).Where(IsSelected)).ToList();
            // Distinct relies on BadRegistryKey's own equality, and ignored keys are matched by
            // UIPath.
            var keys = _input.BadKeysFromPatterns.Concat(_input.BadKeysFromScanner).Where(key => !_input.IgnoreKeyList.Contains(key.UIPath)).Distinct().ToList();
            // Taken from the input, not counted here, so CurrentOffset need not reach this value.
            TracesToBeDeletedCount = _input.TracesToBeDeletedCount;
            // Long division truncates: a total below one MEGABYTE_FACTOR gives 0.
            FileGarbageMegaBytes = files.Sum(state => state.Size) / ResultFunctions.MEGABYTE_FACTOR;

            var cleaned = new WgoResults();
            var backupFailed = new List<string>();
            // Without a backup, backupFailed stays empty and every selected file is tried.
            if (_createBackup)
            {
                backupFailed = Backup.Create(backupStates.Select(state => state.FileName), keys);
                AddGroup(cleaned, ResultFunctions.BACKUP_FAIL_GROUP_NAME, files.Where(state => backupFailed.Contains(state.FileName)));
            }

            // A file whose backup failed is not deleted.
            var deleted = new List<FileState>();
            var notDeleted = new List<FileState>();
            foreach (var state in files.Where(state => !backupFailed.Contains(state.FileName)))
            {
                // Checked before each file, so a cancel never interrupts a delete already under
                // way; files left over land in no group.
                if (_cancelled)
                {
                    break;
                }

                try
                {
                    File.Delete(state.FileName);
                    deleted.Add(state);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    Log?.Warn("Could not delete " + state.FileName, ex);
                    notDeleted.Add(state);
                }

                CurrentOffset++;
                // Progress is raised per file only; the registry loop advances CurrentOffset
                // without raising it.
                InvokeProgressChangedEvent();
            }

            // TakeWhile stops before the next key once cancelled; keys already removed stay in
            // CleanedKeys.
            foreach (var key in keys.TakeWhile(key => !_cancelled))
            {
                if (DeleteRegistryKey(key))
                {
                    CleanedKeys.Add(key);
                }

                CurrentOffset++;
            }

            AddGroup(cleaned, ResultFunctions.SUCCESS_GROUP_NAME, deleted);
            AddGroup(cleaned, ResultFunctions.DELETE_FAIL_GROUP_NAME, notDeleted);
            // This query is lazy and runs again in AddGroup and in the category loop; since
            // CleanedKeys no longer changes, each run gives the same states.
            var registryStates = _input.CleaningModeResult.CleaningCategoryResults.Where(category => category.IsSelected).SelectMany(category => category.RegistryKeyStates)
                .Where(state => CleanedKeys.Any(key => key.UIPath.EndsWith(state.GetName(), StringComparison.OrdinalIgnoreCase)));
            AddGroup(cleaned, ResultFunctions.DELETABLE_REG_GROUP_NAME, registryStates);
            CleaningProtocol = new CleaningProtocol(new WgoResultsToTreeConverter(Log, cleaned, WgoResultsToTreeConverter.ResultTreeType.AFTER_DELETE,
                _input.TemporaryBlacklistedIds).Tree, Backup.HasBackup);

            FilesDeletedCount = deleted.Count;
            var deletedBytes = deleted.Sum(state => state.Size);
            FileDeletedMegaBytes = deletedBytes / ResultFunctions.MEGABYTE_FACTOR;
            Result.Traces = FilesDeletedCount + DeletedRegistryKeyCount;
            // The cast keeps the fraction here, unlike the truncated FileDeletedMegaBytes.
            Result.SizeInMB = (double)deletedBytes / ResultFunctions.MEGABYTE_FACTOR;
            Result.Duration = DateTime.Now - start;
            var deletedNames = deleted.Select(state => state.FileName.ToLowerInvariant()).ToList();
            // Removing the pattern keys leaves the scanner keys, which categories list in Items
            // instead of RegistryKeyStates.
            var scannerKeys = CleanedKeys.Except(_input.BadKeysFromPatterns).Select(key => key.UIPath.ToLowerInvariant()).ToList();
            foreach (var category in _input.CleaningModeResult.CleaningCategoryResults.Where(category => category.IsSelected))
            {
                var categoryFiles = deleted.Where(state => category.Items.Contains(state.FileName.ToLowerInvariant())).ToList();
                // Per category, the count is its deleted files, plus its registry states that were
                // removed, plus the scanner keys listed in its Items.
                Result.CategoryResults.Add(new CleaningCategoryResult(category.CleaningCategory, (double)categoryFiles.Sum(state => state.Size) / ResultFunctions.MEGABYTE_FACTOR,
                    categoryFiles.Count + category.RegistryKeyStates.Count(state => registryStates.Contains(state)) + scannerKeys.Count(category.Items.Contains)));
            }

            Log?.Info($"Cleaning done: {FilesDeletedCount} files, {DeletedRegistryKeyCount} registry entries, {notDeleted.Count} not deleted");
        }

        /// <summary>
        /// Writes the report beside the backup as "&lt;archive&gt;.pdf.zip" or ".txt.zip" and the
        /// protocol as "&lt;archive&gt;.wagcp", with full paths; without a report only the protocol is written.
        /// </summary>
        public CleanProtocol CreateProtocol(ReportBase report)
        {
            string reportArchive = null;
            if (report != null)
            {
                // For archive "20240131_142501.bk" the report is "20240131_142501.bk.pdf", zipped
                // to "20240131_142501.bk.pdf.zip".
                var reportFile = Backup.BackupFile.LocalPath + (report is TextReport ? ".txt" : ".pdf");
                report.CreateReport(new Uri(reportFile), Backup.HasBackup, Backup.Version.ToString(CultureInfo.InvariantCulture), Cancelled);
                UnzipHelper.FileToZip(reportFile);
                reportArchive = Result.ReportFile = reportFile + ".zip";
            }

            var protocol = new CleanProtocol
            {
                BackupFile = Backup.HasBackup ? Backup.BackupFile.LocalPath : null,
                PdfFile = reportArchive,
                ProtocolFile = Backup.BackupFile.LocalPath + ".wagcp",
                Time = DateTime.Now,
                TracesCount = TracesToBeDeletedCount,
                FileGarbageMegaBytes = FileGarbageMegaBytes,
                HasUserDefinedPassword = !string.IsNullOrEmpty(Backup.UserDefinedPassword)
            };
            // Save's returned Uri is not needed, since ProtocolFile already holds the path.
            protocol.Save();
            return protocol;
        }

        private static void AddGroup(WgoResults results, string name, IEnumerable<AbstractState> states)
        {
            var group = new StateGroup(name);
            group.States.AddRange(states);
            results.Groups.Add(group);
        }

        private bool DeleteRegistryKey(BadRegistryKey key)
        {
            var subkey = RegistryHives.GetRegistrySubkey(key.RegKeyPath);
            var valueName = Backup.GetValueName(key);
            // Only access, security and IO errors count as a failed entry; any other exception
            // leaves Worker.
            try
            {
                using (var hive = RegistryKey.OpenBaseKey(Backup.GetHive(key.RegKeyPath), RegistryView.Default))
                {
                    if (valueName == null)
                    {
                        // With throwOnMissingSubKey false, a key that is already gone still counts
                        // as removed.
                        hive.DeleteSubKeyTree(subkey, false);
                        return true;
                    }

                    using (var registryKey = hive.OpenSubKey(subkey, true))
                    {
                        // "Default" stands for the unnamed default value, which the API addresses
                        // as "". A missing subkey leaves registryKey null and still returns true.
                        registryKey?.DeleteValue(valueName.Equals("Default") ? "" : valueName, false);
                        return true;
                    }
                }
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is System.Security.SecurityException || ex is IOException)
            {
                Log?.Warn("Could not delete registry entry " + key.UIPath, ex);
                return false;
            }
        }
    }
}
