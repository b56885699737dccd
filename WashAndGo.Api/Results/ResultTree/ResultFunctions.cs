/*
 * Derives the counts, sizes, path lists and cleaning-mode groupings for a scan or clean run from a
 * WgoResults instance. It pulls states out of named groups (the bracketed constants) and filters
 * them against a map of blacklisted pattern ids. GetCleaningModeResults is the main path. It
 * merges backup and delete file states and drops those covered by file content states. It then
 * classifies each remaining file into a CleaningCategory, first by parent category id and then by
 * file-name regexes. Each file and registry key state goes into Express, Intensive and Radical
 * results so that each mode nests inside the next; scanner bad keys are added per mode after that.
 * The other methods are independent queries over the same groups, several of them deduplicating by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ChuckCore.Model.Patterns;
using ChuckCore.Model.Results;
using AbLog.Commons.Interfaces;
using RegCleaner.Enums;
using ChuckCore.Model;
using WashAndGo.Api.Model;
using ChuckCore.Model.Interfaces;
using WashAndGo.Api.Model.Enums;

namespace WashAndGo.Api.Results.ResultTree
{
    internal class ResultFunctions
    {
        /// <summary>
        /// Group names passed to WgoResults to select states; each method reads the groups matching
        /// the phase it reports on.
        /// </summary>
        public const string IGNORED_GROUP_NAME = "[IGNORED_GROUP]";
        public const string ONLY_FIND_GROUP_NAME = "[ONLY FIND]";
        public const string CHANGE_CONTENT_FAIL_GROUP_NAME = "[CHANGE CONTENT FAIL]";
        public const string DELETE_FAIL_GROUP_NAME = "[DELETE FAIL]";

        public const string BACKUP_FAIL_GROUP_NAME = "[BACKUP FAIL]";
        public const string FAILED_GROUP_NAME = "[FAILED]";

        /// <summary>
        /// 1024 × 1024, the number of bytes in a binary megabyte.
        /// </summary>
        internal const long MEGABYTE_FACTOR = 1048576;

        public const string SUCCESS_GROUP_NAME = "[SUCCESS]";
        public const string FILES_WITH_CHANGED_CONTENT_GROUP_NAME = "[FILES WITH CHANGED CONTENT]";
        public const string BACKUP_GROUP_NAME = "[BACKUP]";
        public const string CHANGE_FILE_CONTENT_GROUP_NAME = "[CHANGE FILE CONTENT]";
        public const string DELETE_GROUP_NAME = "[DELETE]";
        public const string DELETABLE_REG_GROUP_NAME = "[DELETABLE REG]";
        /// <summary>
        /// Same string as CHANGE_FILE_CONTENT_GROUP_NAME, so either constant selects the same
        /// group.
        /// </summary>
        public const string CHANGE_FILE_CONTENT = "[CHANGE FILE CONTENT]";
        public const string CHANGE_REGISTRY_KEYS = "[CHANGE REGISTRY SETTINGS]";

        /// <summary>
        /// Matches a .log extension, or log, logfile, logs or logfiles with optional digits set off
        /// by a word boundary or underscore, plus capitalised Log forms without a leading boundary
        /// and all-caps LOG forms. "setup.log" and "app_logs2_x" match, while "catalog.txt" does
        /// not, because "log" there has no boundary before it.
        /// </summary>
        private static readonly Regex _logsRegex = new Regex(@"\.log$|(\b|_)log([Ff]ile)?s?\d*(\b|_)|Log([Ff]ile)?s?\d*(\b|_)|(\b|_)LOG(FILE)?S?\d*(\b|_)", RegexOptions.Compiled);
        /// <summary>
        /// Matches .tmp, .temp and .pma extensions, capitalised Tmp or Temp followed by a boundary
        /// or underscore, or temp, Temp and temporary bounded on both sides. An all-caps "TEMP"
        /// matches none of these alternatives, since the pattern is case-sensitive.
        /// </summary>
        private static readonly Regex _tempRegex = new Regex(@"\.te?mp$|\.pma$|Te?mp(\b|_)|(\b|_)[Tt]emp(orary)?(\b|_)", RegexOptions.Compiled);
        /// <summary>
        /// Case-insensitive "cache" followed by a boundary, underscore or digit, so "Cache_Data"
        /// and "cache2" match but "cachedfiles" does not.
        /// </summary>
        private static readonly Regex _cacheRegex = new Regex(@"cache(\b|_|\d)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Returns a list of paths of backups which could not be written completely or at all
        /// </summary>
        /// <param name="wgoResults">The WgoResults instance whose failed backups will be extracted</param>
        /// <returns>A list of paths of backups which could not be written completely or at all</returns>
        public static List<string> GetFailedBackupsPaths(WgoResults wgoResults)
        {
            var fileStatesFailedToBackup = wgoResults.GetFileStates(BACKUP_FAIL_GROUP_NAME);
            var fileContentStatesFailedToBackup = wgoResults.GetFileContentStates(BACKUP_FAIL_GROUP_NAME);
            var returnList = new List<string>();
            // The Where clause runs lazily per element and sees the adds already made, so repeats
            // inside the same source are filtered too and first-seen order is kept.
            foreach (var potentiallyDuplicatePath in fileStatesFailedToBackup.Select(fileState => fileState.GetName()).Where(path => !returnList.Contains(path)))
            {
                returnList.Add(potentiallyDuplicatePath);
            }
            // File content states contribute the path of their underlying file, added only if not
            // already listed from the file states.
            foreach (var potentiallyDuplicatePath in fileContentStatesFailedToBackup.Select(fileContentState => fileContentState.FileState.GetName()).Where(path => !returnList.Contains(path)))
            {
                returnList.Add(potentiallyDuplicatePath);
            }
            return returnList;
        }

        /// <summary>
        /// Will analyse <paramref name="searchResults"/> and construct database cleaning entries
        /// by grouping them by cleaning method and <see cref="CleaningCategory"/>.
        ///
        /// Rules:
        /// All Express entries will be part of Intensive and Radical
        /// All Intensive entries will be part of Radical
        /// </summary>
        /// <param name="log">An instance of a log to log warnings</param>
        /// <param name="searchResults">
        /// A WgoResult instance to extract the cleaning entries from
        /// </param>
        /// <param name="badKeysFromScanner">A dictionary of bad registry keys found during a RegScan</param>
        /// <param name="blacklistedPatternIds">
        /// Items registered with these IDs will not be considered to be cleaned
        /// </param>
        /// <returns>A grouped list of entries to clean</returns>
        public static List<CleaningModeResult> GetCleaningModeResults(
            IAbLog log,
            WgoResults searchResults,
            Dictionary<RegScannerTypes, HashSet<RegCleaner.BadRegistryKey>> badKeysFromScanner,
            IDictionary<long, bool> blacklistedPatternIds
        )
        {
            // Files to classify come from both the backup and delete groups; a name present in
            // both is reduced to one entry later by the duplicate set.
            var backupableFileStates = searchResults.GetFileStates(BACKUP_GROUP_NAME);
            backupableFileStates.AddRange(searchResults.GetFileStates(DELETE_GROUP_NAME));
            // File content states of the backup group are handled by backup together with their
            // file, so their file states are taken out of the list below.
            var changeFileContentStates = searchResults.GetFileContentStates(BACKUP_GROUP_NAME);
            ISet<string> alreadyCleanedFileNames = new HashSet<string>();

            // Backuping file content and file states happens together, so we have to avoid cleaning the same file multiple times
            foreach (var fileInContent in changeFileContentStates.Select(element => element.FileState))
            {
                // Removal uses the list's equality for FileState and drops one occurrence per
                // content state.
                backupableFileStates.Remove(fileInContent);
            }

            // One result per mode; the Add helpers write into all three, so Radical holds every
            // classified entry, Intensive those flagged for Intensive or Express, and Express only
            // those flagged for Express.
            var radicalCleaningModeResult = new CleaningModeResult(CleaningMode.Radical);
            var intensiveCleaningModeResult = new CleaningModeResult(CleaningMode.Intensive);
            var expressCleaningModeResult = new CleaningModeResult(CleaningMode.Express);

            // Cache/Temp/Logs/Other
            foreach (var fileState in backupableFileStates)
            {
                // Category of the first parent directory of the file's pattern, used for the
                // delete-prevented exception and the id-based rules below. This read sits outside
                // the try blocks, so an exception from it, such as an empty ParentDirectories
                // list, is not caught inside the loop.
                long parentApplicationId = fileState.FilePattern.ParentDirectories[0].CategoryId;
                // Delete-prevented entries are skipped, except for the Office meta category
                if (fileState.DeletePrevented && parentApplicationId != (long)PopularApplications.AllOfficeDocumentsMetadata) continue;
                // Blacklisted patterns are skipped before the name is read, so they never enter
                // the duplicate set.
                if (fileState.FilePattern.IsBlacklisted(blacklistedPatternIds)) continue;

                string fileName;
                try
                {
                    fileName = fileState.FileName;
                }
                catch (Exception exception)
                {
                    // Weird errors could happen due to an incomplete scan (due to a user cancel) or a file state which could not get the path resolved.
                    log?.Info("Incredible error accessing file state's FileName. Skipping to next...", exception);
                    continue;
                }

                // Duplicate
                if (alreadyCleanedFileNames.Contains(fileName)) continue;
                // The first state seen for a file name decides its category and modes; later
                // states with the same name, from either group, are skipped.
                alreadyCleanedFileNames.Add(fileName);
                // Mode membership is read from the state's parent directory pattern category, not
                // from parentApplicationId. Intensive includes everything that qualifies for
                // Express.
                bool inExpress = CleaningSelectionPresets.DontIgnoreExpress.Contains(fileState.ParentDirectory.DirectoryPattern.CategoryId);
                bool inIntensive = inExpress || CleaningSelectionPresets.DontIgnoreIntensive.Contains(fileState.ParentDirectory.DirectoryPattern.CategoryId);
                try
                {
                    // Id-based rules run before name-based ones, so a known category wins over the
                    // file name; among the regexes, cache is tried before temp and temp before
                    // logs. A file "chrome_cache_1.tmp" with an unlisted category matches the
                    // cache pattern first and becomes Cache, not Temp. "setup.log" fails the cache
                    // and temp patterns and becomes Logs.
                    CleaningCategory cleaningCategory;
                    // Special cases of file state matching first
                    if (parentApplicationId == (long)WindowsUpdateRelated.windowsUpdateFiles ||
                        parentApplicationId == (long)WindowsUpdateRelated.oldWindowsInstallation ||
                        parentApplicationId == (long)WindowsUpdateRelated.windowsUpdateLogs)
                    {
                        cleaningCategory = CleaningCategory.WinUpdate;
                    }
                    else if (parentApplicationId == (long)PopularApplications.DownloadFolder)
                    {
                        cleaningCategory = CleaningCategory.Downloads;
                    }
                    else if (parentApplicationId == (long)PopularApplications.RecycleBin || parentApplicationId == (long)PopularApplications.RecycleBin2)
                    {
                        cleaningCategory = CleaningCategory.Recycle;
                    }
                    else if (parentApplicationId == (long)PopularApplications.AllOfficeDocumentsMetadata)
                    {
                        cleaningCategory = CleaningCategory.OfficeMeta;
                    }
                    else if (ApplicationIdHelper.KnownCacheRelatedIds.Contains(parentApplicationId))
                    {
                        cleaningCategory = CleaningCategory.Cache;
                    }
                    else if (ApplicationIdHelper.KnownTempRelatedIds.Contains(parentApplicationId))
                    {
                        cleaningCategory = CleaningCategory.Temp;
                    }
                    else if (ApplicationIdHelper.KnownLogRelatedIds.Contains(parentApplicationId))
                    {
                        cleaningCategory = CleaningCategory.Logs;
                    }
                    // Now match by file name
                    else if (_cacheRegex.IsMatch(fileName))
                    {
                        cleaningCategory = CleaningCategory.Cache;
                    }
                    else if (_tempRegex.IsMatch(fileName))
                    {
                        cleaningCategory = CleaningCategory.Temp;
                    }
                    else if (_logsRegex.IsMatch(fileName))
                    {
                        cleaningCategory = CleaningCategory.Logs;
                    }
                    else
                    {
                        // A file that no rule claims is still added, as Other, to every mode it
                        // qualifies for.
                        cleaningCategory = CleaningCategory.Other;
                    }

                    // Add to respective Cleaning Mode Results
                    switch (cleaningCategory)
                    {
                        // These categories are added as FileState objects through
                        // AddFileToCleaningModeResult.
                        case CleaningCategory.Temp:
                        case CleaningCategory.Downloads:
                        case CleaningCategory.Recycle:
                        case CleaningCategory.Logs:
                        case CleaningCategory.Other:
                        case CleaningCategory.Cache:
                        case CleaningCategory.WinUpdate:
                            AddFileToCleaningModeResult(ref radicalCleaningModeResult, ref intensiveCleaningModeResult, ref expressCleaningModeResult, fileState, inExpress, inIntensive, cleaningCategory);

                            break;
                        case CleaningCategory.OfficeMeta:
                        case CleaningCategory.BrowserData:
                            // Office metadata is added as a plain path string, reading FileName
                            // again, rather than as a file state.
                            AddItemToCleaningModeResult(ref radicalCleaningModeResult, ref intensiveCleaningModeResult, ref expressCleaningModeResult, fileState.FileName, inExpress, inIntensive, cleaningCategory);
                            break;
                        case CleaningCategory.None:
                            // The file goes into no result, though its name stays in the duplicate
                            // set.
                            log?.Debug($"Uncategorized file state for file path '{fileName}'");
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception exception)
                {
                    // A failure while classifying or adding is logged and the loop continues; the
                    // name was already recorded, so later states with that name are still skipped.
                    log?.Info($"Suppressed an error processing '{fileName}'", exception);
                }
            }

            // Registry
            var deletableRegistryKeyStates = GetDeletableRegistryKeyStates(searchResults, blacklistedPatternIds);
            // Registry key states are not deduplicated by name; each non-blacklisted state from
            // the deletable group gets the same Express, Intensive and Radical nesting as files.
            foreach (var registryKeyState in deletableRegistryKeyStates)
            {
                bool inExpress = CleaningSelectionPresets.DontIgnoreExpress.Contains(registryKeyState.RegistryKeyPattern.CategoryId);
                bool inIntensive = inExpress || CleaningSelectionPresets.DontIgnoreIntensive.Contains(registryKeyState.RegistryKeyPattern.CategoryId);
                AddRegistryKeyToCleaningModeResult(ref radicalCleaningModeResult, ref intensiveCleaningModeResult, ref expressCleaningModeResult, registryKeyState, inExpress, inIntensive, CleaningCategory.Registry);
            }
            // now we add bad keys depending on the cleaning mode
            // this will make sure that inference with the WgoResults list
            // will not change the intended deletion behavior
            expressCleaningModeResult.AddItems(CleaningCategory.Registry, GetBadRegistryKeysForCleaningModes(badKeysFromScanner, CleaningMode.Express).Select(x => x.UIPath).ToList());
            intensiveCleaningModeResult.AddItems(CleaningCategory.Registry, GetBadRegistryKeysForCleaningModes(badKeysFromScanner, CleaningMode.Intensive).Select(x => x.UIPath).ToList());
            // Radical gets the Intensive key set under Registry plus only the extra Radical
            // scanner types under RepairRegistry. With Intensive = A|B and Radical = A|B|C,
            // Radical lists A and B keys under Registry and C keys under RepairRegistry.
            radicalCleaningModeResult.AddItems(CleaningCategory.Registry, GetBadRegistryKeysForCleaningModes(badKeysFromScanner, CleaningMode.Intensive).Select(x => x.UIPath).ToList());
            radicalCleaningModeResult.AddItems(CleaningCategory.RepairRegistry, GetBadRegistryKeysForCleaningModes(badKeysFromScanner, CleaningMode.Radical).Select(x => x.UIPath).ToList());

            // Totals are calculated only after every file, registry state and bad-key item has
            // been added to each result.
            radicalCleaningModeResult.CalculateTotalSize();
            intensiveCleaningModeResult.CalculateTotalSize();
            expressCleaningModeResult.CalculateTotalSize();
            // The returned list is ordered Express, Intensive, Radical.
            return new List<CleaningModeResult>
            {
                expressCleaningModeResult, intensiveCleaningModeResult, radicalCleaningModeResult
            };
        }

        /// <summary>
        /// Builds the scanner-type mask for the mode and unions the key sets of every scanner type
        /// in scanResults that the mask covers. Keys equal under BadRegistryKey's equality are kept
        /// once.
        /// </summary>
        private static HashSet<RegCleaner.BadRegistryKey> GetBadRegistryKeysForCleaningModes(Dictionary<RegScannerTypes, HashSet<RegCleaner.BadRegistryKey>> scanResults, CleaningMode cleaningMode)
        {
            var returnList = new HashSet<RegCleaner.BadRegistryKey>();
            var regScannerTypesForCleaningMode = CleaningModeResult.GetRegistryScannerTypesForCleaningMode(cleaningMode);
            if (cleaningMode == CleaningMode.Radical)
            {
                // The Intensive mask value is subtracted so only the extra types remain; this
                // equals clearing those bits when the Radical mask contains every Intensive bit.
                regScannerTypesForCleaningMode -= CleaningModeResult.GetRegistryScannerTypesForCleaningMode(CleaningMode.Intensive);
            }
            foreach (var regScannerType in scanResults.Keys)
            {
                // HasFlag is true when all bits of the key's type are set in the mask, and always
                // true for a zero-valued type.
                if (regScannerTypesForCleaningMode.HasFlag(regScannerType))
                {
                    returnList.UnionWith(scanResults[regScannerType]);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Adds the state to Express and Intensive when inExpress, to Intensive alone when only
        /// inIntensive, and always to Radical. The ref parameters are only called on, never
        /// reassigned.
        /// </summary>
        private static void AddFileToCleaningModeResult(ref CleaningModeResult radicalCleaningModeResult, ref CleaningModeResult intensiveCleaningModeResult, ref CleaningModeResult expressCleaningModeResult, FileState fileState, bool inExpress, bool inIntensive, CleaningCategory cat)
        {
            if (inExpress)
            {
                expressCleaningModeResult.AddFile(cat, fileState);
                intensiveCleaningModeResult.AddFile(cat, fileState);
            }
            else if (inIntensive)
            {
                intensiveCleaningModeResult.AddFile(cat, fileState);
            }
            radicalCleaningModeResult.AddFile(cat, fileState);
        }

        /// <summary>
        /// Same nesting as AddFileToCleaningModeResult, applied to registry key states.
        /// </summary>
        private static void AddRegistryKeyToCleaningModeResult(ref CleaningModeResult radicalCleaningModeResult, ref CleaningModeResult intensiveCleaningModeResult, ref CleaningModeResult expressCleaningModeResult, RegistryKeyState registryKeyState, bool inExpress, bool inIntensive, CleaningCategory cat)
        {
            if (inExpress)
            {
                expressCleaningModeResult.AddRegistryState(cat, registryKeyState);
                intensiveCleaningModeResult.AddRegistryState(cat, registryKeyState);
            }
            else if (inIntensive)
            {
                intensiveCleaningModeResult.AddRegistryState(cat, registryKeyState);
            }
            radicalCleaningModeResult.AddRegistryState(cat, registryKeyState);
        }

        /// <summary>
        /// Same nesting as AddFileToCleaningModeResult, applied to plain path items.
        /// </summary>
        private static void AddItemToCleaningModeResult(ref CleaningModeResult radicalCleaningModeResult, ref CleaningModeResult intensiveCleaningModeResult, ref CleaningModeResult expressCleaningModeResult, string path, bool inExpress, bool inIntensive, CleaningCategory cat)
        {
            if (inExpress)
            {
                expressCleaningModeResult.AddItem(cat, path);
                intensiveCleaningModeResult.AddItem(cat, path);
            }
            else if (inIntensive)
            {
                intensiveCleaningModeResult.AddItem(cat, path);
            }
            radicalCleaningModeResult.AddItem(cat, path);
        }

        /// <summary>
        /// Counts distinct names of non-blacklisted states in the delete and change-content groups,
        /// then adds backupableFilesCount as given, without comparing names against it. For names
        /// a, a, b and backupableFilesCount 4, the result is 2 + 4 = 6.
        /// </summary>
        public static int GetNumberOfGarbageFiles(IAbLog log, WgoResults searchResults, IDictionary<long, bool> blacklistedPatternIds, int backupableFilesCount)
        {
            var deletableFileStates = searchResults.GetFileStates(DELETE_GROUP_NAME);
            deletableFileStates.AddRange(searchResults.GetFileStates(CHANGE_FILE_CONTENT_GROUP_NAME));

            // A List serves as the seen set, so each Contains check scans every name counted so
            // far.
            var alreadyCountedFileNames = new List<string>();
            foreach (FileState deletableFileState in deletableFileStates)
            {
                bool isBlacklisted = deletableFileState.FilePattern.IsBlacklisted(blacklistedPatternIds);
                if (isBlacklisted) continue;
                string stateName;
                try
                {
                    stateName = deletableFileState.GetName();
                }
                catch (Exception exception)
                {
                    // Weird errors could happen due to an incomplete scan (due to a user cancel) or a file state which could not get the path resolved.
                    log?.Info("Suppressed error getting file state's name. Skipping to next...", exception);
                    continue;
                }
                if (alreadyCountedFileNames.Contains(stateName)) continue;
                alreadyCountedFileNames.Add(stateName);
            }
            return alreadyCountedFileNames.Count + backupableFilesCount;
        }

        /// <summary>
        /// Counts entries rather than files: it sums NumberOfCountableEntries over each
        /// non-blacklisted ICountableEntriesState in the backup, delete and change-content groups,
        /// then subtracts the sum for DirectoryState entries. States are not deduplicated.
        /// </summary>
        public static long GetNumberOfGarbageFileTraces(WgoResults searchResults, IDictionary<long, bool> blacklistedPatternIds)
        {
            var allStates = searchResults.GetAllStatesForGroup(BACKUP_GROUP_NAME);
            allStates.AddRange(searchResults.GetAllStatesForGroup(DELETE_GROUP_NAME));
            allStates.AddRange(searchResults.GetAllStatesForGroup(CHANGE_FILE_CONTENT_GROUP_NAME));
            var allNotBlacklisted = allStates.Where(element => !element.IsBlacklisted(blacklistedPatternIds)).ToList();
            var allEntryCount = allNotBlacklisted.OfType<ICountableEntriesState>();
            var allDirEntryCount = allNotBlacklisted.OfType<DirectoryState>();

            // When DirectoryState also implements ICountableEntriesState, its entries cancel out.
            // File states with 10 and 5 entries plus a directory with 3 give 18 − 3 = 15.
            return allEntryCount.Sum(e => e.NumberOfCountableEntries) - allDirEntryCount.Sum(e => e.NumberOfCountableEntries);
        }

        /// <summary>
        /// Only RegistryKeyState entries of the deletable registry group pass; OfType drops any
        /// other registry state type in that group.
        /// </summary>
        public static List<RegistryKeyState> GetDeletableRegistryKeyStates(WgoResults searchResults, IDictionary<long, bool> blacklistedPatternIds)
        {
            var registryStates = searchResults.GetRegistryStates(DELETABLE_REG_GROUP_NAME);
            var deletableRegistryStates =
                registryStates.OfType<RegistryKeyState>().Where(element =>
                    !element.IsBlacklisted(blacklistedPatternIds));

            return deletableRegistryStates.ToList();
        }

        public static long GetDeletableRegistryKeyTraces(WgoResults searchResults, IDictionary<long, bool> blacklistedPatternIds, bool cleanRegistry = true)
        {
            // Returns zero without touching the results when registry cleaning is off; otherwise
            // the states are queried again on every call.
            if (!cleanRegistry) return 0;
            return GetDeletableRegistryKeyStates(searchResults, blacklistedPatternIds).Sum(e => e.NumberOfCountableEntries);
        }

        public static int GetDeletableRegistryKeysCount(WgoResults searchResults, IDictionary<long, bool> blacklistedPatternIds, bool cleanRegistry = true)
        {
            // Counts states, not entries; GetDeletableRegistryKeyTraces sums their entries
            // instead.
            if (!cleanRegistry) return 0;
            return GetDeletableRegistryKeyStates(searchResults, blacklistedPatternIds).Count;
        }

        /// <summary>
        /// Counts distinct application categories: the category of each non-blacklisted file's
        /// parent directory pattern is recorded once, compared through List.Contains and so through
        /// CCategoryPattern's Equals.
        /// </summary>
        public static int GetNumberOfApplicationCategories(WgoResults searchResults, IDictionary<long, bool> blacklistedPatternIds)
        {
            var backupableFileStates = searchResults.GetFileStates(BACKUP_GROUP_NAME);
            backupableFileStates.AddRange(searchResults.GetFileStates(DELETE_GROUP_NAME));

            var seenApplicationCategoryPatterns = new List<CCategoryPattern>();
            foreach (var fileState in backupableFileStates)
            {
                var parentPattern = fileState.ParentDirectory.DirectoryPattern.Category;
                // The blacklist check uses the file pattern, while the counted category comes from
                // the directory pattern.
                bool isBlacklisted = fileState.FilePattern.IsBlacklisted(blacklistedPatternIds);
                if (isBlacklisted || seenApplicationCategoryPatterns.Contains(parentPattern)) continue;
                seenApplicationCategoryPatterns.Add(parentPattern);
            }
            return seenApplicationCategoryPatterns.Count;
        }

        /// <summary>
        /// Puts the names of non-blacklisted file states (GetName) and file content states (their
        /// file's FileName) from the backup group into one set. A file that appears as both counts
        /// once when the two strings are equal.
        /// </summary>
        public static int GetNumberOfBackupableFiles(WgoResults searchResults, IDictionary<long, bool> blacklistedPatternIds)
        {
            var allFilesAndFileContentStates = searchResults.GetAllStatesForGroup(BACKUP_GROUP_NAME);
            var fileStates = allFilesAndFileContentStates.OfType<FileState>().ToList();
            var fileContentStates = allFilesAndFileContentStates.OfType<FileContentState>().ToList();
            ISet<string> seenFileNames = new HashSet<string>();
            foreach (var fileState in fileStates)
            {
                bool isBlacklisted = fileState.IsBlacklisted(blacklistedPatternIds);
                if (isBlacklisted) continue;

                // No try/catch surrounds name access here, so an exception from GetName or
                // FileName reaches the caller.
                var dupeFileName = fileState.GetName();
                seenFileNames.Add(dupeFileName);
            }

            foreach (var fileContentState in fileContentStates)
            {
                bool isBlacklisted = fileContentState.IsBlacklisted(blacklistedPatternIds);
                if (isBlacklisted) continue;

                var dupeFileName = fileContentState.FileState.FileName;
                seenFileNames.Add(dupeFileName);
            }

            return seenFileNames.Count;
        }

        /// <summary>
        /// Returns distinct names from the failed and delete-failed groups in first-seen order;
        /// states whose name cannot be read are logged and left out.
        /// </summary>
        public static List<string> GetNotDeletedFiles(IAbLog log, WgoResults results)
        {
            var fileStates = results.GetFileStates(FAILED_GROUP_NAME);
            fileStates.AddRange(results.GetFileStates(DELETE_FAIL_GROUP_NAME));
            List<string> returnList = new List<string>();

            foreach (var fileState in fileStates)
            {
                try
                {
                    var fileName = fileState.GetName();
                    if (returnList.Contains(fileName)) continue;
                    returnList.Add(fileName);
                }
                catch (Exception exception)
                {
                    log?.Info("Suppressed error processing failed file state. Skipping to next...", exception);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Sums the size once per distinct name across the success and delete-failed groups. When a
        /// name repeats, the first state's size is kept.
        /// </summary>
        public static long GetSizeOfDeletedAndDeleteFailedFiles(IAbLog log, WgoResults results)
        {
            var fileStates = results.GetFileStates(SUCCESS_GROUP_NAME);
            fileStates.AddRange(results.GetFileStates(DELETE_FAIL_GROUP_NAME));
            // We use a dictionary here because the user could cancel the work in between and the FileStates might be duplicated
            IDictionary<string, long> sizeByFileName = new Dictionary<string, long>();

            foreach (var fileState in fileStates)
            {
                try
                {
                    var fileName = fileState.GetName();
                    if (sizeByFileName.ContainsKey(fileName)) continue;
                    sizeByFileName.Add(fileName, fileState.Size);
                }
                catch (Exception exception)
                {
                    log?.Info("Suppressed error processing size of deleted or delete failed file state. Skipping to next...", exception);
                }
            }
            // An empty result gives 0; Enumerable.Sum over long values is checked and throws
            // OverflowException if the total exceeds long.MaxValue.
            return sizeByFileName.Sum(keyValuePair => keyValuePair.Value);
        }

        /// <summary>
        /// Gathers category ids from every group without blacklist filtering. For file states it
        /// takes the category of every parent directory pattern, not just the first; for registry
        /// key states, the pattern's category. The set removes repeats across groups.
        /// </summary>
        public static HashSet<long> GetAllPatternIds(WgoResults results)
        {
            HashSet<long> returnHashSet = new HashSet<long>();
            foreach (var group in results.Groups)
            {
                var fileStates = group.States.GetListOfType<FileState>();
                var registryStates = group.States.GetListOfType<RegistryKeyState>();
                foreach (var fileState in fileStates)
                {
                    foreach (var directoryPattern in fileState.FilePattern.ParentDirectories)
                    {
                        returnHashSet.Add(directoryPattern.Category.Id);
                    }
                }
                foreach (var registryState in registryStates)
                {
                    returnHashSet.Add(registryState.RegistryKeyPattern.Category.Id);
                }
            }
            return returnHashSet;
        }
    }
}
