using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using AbLog.Commons.Interfaces;
using ChuckCore.Model;
using ChuckCore.Model.Patterns;
using ChuckCore.Model.Results;
using ChuckCore.Perform.StateFactories;
using DriveScan.DB;
using Microsoft.Win32;

namespace ChuckCore.Perform
{
    /// <summary>
    /// Runs the patterns of the pattern file: indexes the folders they name into a DriveScan
    /// store, matches the file masks against it, looks up the registry keys and reports every find
    /// through the NotificationMediator.
    /// </summary>
    public class ActionPerformer : IPerformer
    {
        public const string BACKUP_GROUP_NAME = "[BACKUP]";
        public const string DELETE_GROUP_NAME = "[DELETE]";
        public const string DELETABLE_REG_GROUP_NAME = "[DELETABLE REG]";

        private readonly IAbLog _log;
        private readonly string _applicationName;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly int? _deletionDayThreshold;
        private readonly List<string> _searchExceptions;
        private readonly HashSet<long> _onlyThesePatternIds;

        /// <summary>
        /// useMftIndexer: no master file table reader is here, the folders are walked in any case.
        /// </summary>
        public ActionPerformer(IAbLog log, string patternFile, string applicationName, CancellationToken token, int? deletionDayThreshold, bool useMftIndexer, List<string> searchExceptions, IEnumerable<long> onlyThesePatternIds)
        {
            _log = log;
            _applicationName = applicationName;
            // Linked, so Abort stops this search without cancelling the caller's token, while the
            // caller's token still stops it.
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
            _deletionDayThreshold = deletionDayThreshold;
            // Exceptions are stored lower-case and without a trailing separator, so
            // IsSearchException can compare them as whole path prefixes. Empty entries are
            // dropped.
            _searchExceptions = (searchExceptions ?? new List<string>()).Where(path => !string.IsNullOrEmpty(path))
                .Select(path => PatternFile.ToLocalPath(path).TrimEnd(Path.DirectorySeparatorChar).ToLowerInvariant()).ToList();
            _onlyThesePatternIds = new HashSet<long>(onlyThesePatternIds ?? Enumerable.Empty<long>());
            // The pattern file is read here, so a bad file makes the constructor throw.
            Patterns = PatternFile.Read(patternFile);
        }

        public NotificationMediator NotificationMediator { get; } = new NotificationMediator();

        public List<CCategoryPattern> Patterns { get; }

        public bool DoNotUseSqliteDatabase { get; set; }

        public bool UseMemoryDatabaseWhenScanningDrives { get; set; }

        public void Abort()
        {
            _cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Starts the search on a worker thread and returns at once.
        /// </summary>
        public void Execute(object syncLock, IDictionary<long, bool> blacklistedIds, bool isGermanLanguage)
        {
            // A background thread does not keep the process alive. A null lock or blacklist is
            // replaced, so Search need not check for them.
            new Thread(() => Search(syncLock ?? new object(), blacklistedIds ?? new Dictionary<long, bool>(), isGermanLanguage)) { IsBackground = true }.Start();
        }

        private void Search(object syncLock, IDictionary<long, bool> blacklistedIds, bool isGermanLanguage)
        {
            IDatabase store = null;
            try
            {
                var token = _cancellationTokenSource.Token;
                var results = new WgoResults();
                // Every top-level category, followed by its descendants.
                var categories = Patterns.SelectMany(category => new[] { category }.Concat(category.RecursivelyGetChildCategories())).ToList();

                NotificationMediator.InvokeActionStarted(ActionStep.SearchFileSystem);
                store = CreateStore();
                store.NumberOfFilesScannedChanged += e => NotificationMediator.InvokeNumberFilesScannedChanged(this, e);
                // Shared across directory patterns, so a folder named by several patterns is
                // walked and indexed only once for each Recursive setting.
                var walkedFolders = new Dictionary<string, List<string>>();
                foreach (var category in categories)
                {
                    foreach (var directoryPattern in category.DirectoryPatterns)
                    {
                        token.ThrowIfCancellationRequested();
                        SearchDirectory(directoryPattern, store, walkedFolders, results, syncLock, blacklistedIds, token);
                    }
                }

                NotificationMediator.InvokeActionFinished(ActionStep.SearchFileSystem);

                NotificationMediator.InvokeActionStarted(ActionStep.SearchRegistry);
                // The blacklist and the only-these filter apply per key here. For files they apply
                // per file pattern in SearchDirectory.
                foreach (var pattern in categories.SelectMany(category => category.RegistryKeyPatterns).Where(pattern => IsSearched(pattern, blacklistedIds)))
                {
                    token.ThrowIfCancellationRequested();
                    SearchRegistryKey(pattern, results, syncLock);
                }

                NotificationMediator.InvokeActionFinished(ActionStep.SearchRegistry);

                _log?.Info($"Search done ({(isGermanLanguage ? "deutsch" : "english")}): {results.Groups.Sum(group => group.States.Count)} states");
                NotificationMediator.InvokeWashAndGoResultsCreated(results);
            }
            catch (OperationCanceledException)
            {
                // A cancel is logged, but it raises neither results nor ThreadException.
                _log?.Info("Search cancelled");
            }
            catch (Exception ex)
            {
                _log?.Error("Search failed", ex);
                NotificationMediator.InvokeThreadException(this, ex);
            }
            finally
            {
                try
                {
                    // DiscardResults runs on every outcome. A failure in it is only logged, so
                    // Disposed and Done are still raised.
                    store?.DiscardResults();
                }
                catch (Exception ex)
                {
                    _log?.Error(ex);
                }

                NotificationMediator.InvokeDisposed(this);
                NotificationMediator.InvokeActionFinished(ActionStep.Done);
            }
        }

        private bool IsSearched(CPattern pattern, IDictionary<long, bool> blacklistedIds)
        {
            // A pattern is searched if nothing on its way up is blacklisted and, when an
            // only-these set is given, it or an ancestor is in that set. An empty set means all
            // patterns.
            return !pattern.IsBlacklisted(blacklistedIds) && (_onlyThesePatternIds.Count == 0 || pattern.IsOrIsBeneathOneOf(_onlyThesePatternIds));
        }

        private bool IsSearchException(string path)
        {
            var lowerPath = path.ToLowerInvariant();
            // Matches the exception itself or anything beneath it, but not a sibling sharing its
            // prefix: with "c:\temp" excluded, "c:\temp2" is still searched.
            return _searchExceptions.Any(exception => lowerPath == exception || lowerPath.StartsWith(exception + Path.DirectorySeparatorChar));
        }

        private IDatabase CreateStore()
        {
            if (DoNotUseSqliteDatabase)
            {
                return new DummyDb();
            }

            return CreateSqliteStore();
        }

        private IDatabase CreateSqliteStore()
        {
            string dbFile = null;
            // The in-memory store is opened with a null file name.
            if (!UseMemoryDatabaseWhenScanningDrives)
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _applicationName);
                Directory.CreateDirectory(folder);
                dbFile = Path.Combine(folder, "DriveScan.db3");
            }

            var store = new Sqlite(_log, UseMemoryDatabaseWhenScanningDrives);
            store.OpenOrCreate(dbFile);
            store.CreateTable();
            return store;
        }

        private void SearchDirectory(CDirectoryPattern directoryPattern, IDatabase store, Dictionary<string, List<string>> walkedFolders, WgoResults results, object syncLock, IDictionary<long, bool> blacklistedIds, CancellationToken token)
        {
            // Blacklisted and filtered-out file patterns are dropped first. With none left, the
            // folder is not walked at all.
            var filePatterns = directoryPattern.FilePatterns.Where(pattern => IsSearched(pattern, blacklistedIds)).ToList();
            var folder = directoryPattern.GetExpandedPath();
            if (filePatterns.Count == 0 || folder == null || !Directory.Exists(folder) || IsSearchException(folder))
            {
                return;
            }

            NotificationMediator.ScanStatus.ApplicationName = directoryPattern.Category.Name;
            NotificationMediator.ScanStatus.AdditionalInfo = folder;
            // The key pairs the lower-cased folder with Recursive, since a flat walk lists fewer
            // files than a recursive walk of the same folder.
            var walkKey = folder.ToLowerInvariant() + "|" + directoryPattern.Recursive;
            if (!walkedFolders.TryGetValue(walkKey, out var files))
            {
                files = IndexFolder(store, folder, directoryPattern.Recursive, token);
                walkedFolders[walkKey] = files;
            }

            var directoryStates = new Dictionary<string, DirectoryState>();
            foreach (var filePattern in filePatterns)
            {
                // DummyDb answers every query with an empty list, so without SQLite the masks are
                // matched against the walked list instead.
                var matches = DoNotUseSqliteDatabase ? MatchMask(files, filePattern.Mask) : QueryStore(store, folder, directoryPattern.Recursive, filePattern.Mask);
                foreach (var fileName in matches)
                {
                    token.ThrowIfCancellationRequested();
                    // A file may vanish between the walk and the match. With OlderThanThreshold
                    // and a threshold set, recent files are skipped: with 30 days, a file written
                    // 10 days ago is left out.
                    if (IsSearchException(fileName) || !File.Exists(fileName) || (filePattern.OlderThanThreshold && _deletionDayThreshold.HasValue &&
                        File.GetLastWriteTime(fileName) > DateTime.Now.AddDays(-_deletionDayThreshold.Value)))
                    {
                        continue;
                    }

                    var parentFolder = Path.GetDirectoryName(fileName);
                    // One DirectoryState per containing folder, shared by the file states of all
                    // file patterns in this call.
                    if (!directoryStates.TryGetValue(parentFolder, out var directoryState))
                    {
                        directoryState = new DirectoryState(directoryPattern, parentFolder);
                        directoryStates[parentFolder] = directoryState;
                    }

                    var state = StateFactory.CreateFileState(filePattern, directoryState, fileName);
                    lock (syncLock)
                    {
                        // Backup chooses the group: on goes to [BACKUP], off to [DELETE].
                        results.Add(filePattern.Backup ? BACKUP_GROUP_NAME : DELETE_GROUP_NAME, state);
                    }

                    NotificationMediator.InvokeFileStateCreated(state);
                }
            }
        }

        /// <summary>
        /// Walks the folder (and its subfolders when recursive), writes what it finds into the
        /// store and returns the files' full paths. Folders it may not read are left out.
        /// </summary>
        private List<string> IndexFolder(IDatabase store, string folder, bool recursive, CancellationToken token)
        {
            // Folders are numbered 0, 1, 2 ... in the order they are popped.
            var folders = new Dictionary<ulong, string>();
            var paths = new Queue<string>();
            var fileNames = new Queue<string>();
            var files = new List<string>();
            var pending = new Stack<string>();
            pending.Push(folder);
            while (pending.Count > 0)
            {
                token.ThrowIfCancellationRequested();
                var current = pending.Pop();
                folders[(ulong)folders.Count] = current;
                try
                {
                    foreach (var file in Directory.GetFiles(current))
                    {
                        // paths and fileNames are filled in step, so each file name stays paired
                        // with its folder.
                        paths.Enqueue(current);
                        fileNames.Enqueue(Path.GetFileName(file));
                        files.Add(file);
                    }

                    if (recursive)
                    {
                        // Excluded subfolders are never pushed, so nothing beneath them is walked.
                        foreach (var subFolder in Directory.GetDirectories(current).Where(subFolder => !IsSearchException(subFolder)))
                        {
                            pending.Push(subFolder);
                        }
                    }
                }
                catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
                {
                    // If listing subfolders fails, the folder's files are already kept.
                    _log?.Debug($"Cannot read '{current}': {ex.Message}");
                }
            }

            // The store is written once, after the walk, with folders before files.
            store.addIndex(folders);
            store.addIndex(paths, fileNames);
            return files;
        }

        /// <summary>
        /// File masks as in Windows: '*' and '?', case-insensitive.
        /// </summary>
        private static IEnumerable<string> MatchMask(IEnumerable<string> files, string mask)
        {
            // The mask is escaped, so dots and other regex characters match literally and only '*'
            // and '?' act as wildcards. Example: "*.tmp" becomes ^.*\.tmp$.
            var regex = new Regex("^" + Regex.Escape(mask).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            return files.Where(file => regex.IsMatch(Path.GetFileName(file)));
        }

        private static IEnumerable<string> QueryStore(IDatabase store, string folder, bool recursive, string mask)
        {
            // GLOB is case-sensitive, so the file name and the mask are both lower-cased. The
            // folder is compared as written.
            var escapedFolder = Sqlite.EscapeCharacters(folder);
            var pathCondition = recursive
                ? $"(path GLOB '{escapedFolder}' OR path GLOB '{escapedFolder}{Path.DirectorySeparatorChar}*')"
                : $"path GLOB '{escapedFolder}'";
            var sql = $"SELECT path, fileName, filetype FROM indextable WHERE filetype = 'f' AND {pathCondition} AND lower(fileName) GLOB '{Sqlite.EscapeCharacters(mask.ToLowerInvariant())}'";
            return store.getInfoList(sql).Select(info => Path.Combine(info.Path, info.Filename)).ToList();
        }

        private void SearchRegistryKey(CRegistryKeyPattern pattern, WgoResults results, object syncLock)
        {
            NotificationMediator.ScanStatus.ApplicationName = pattern.Category.Name;
            NotificationMediator.ScanStatus.AdditionalInfo = pattern.Key;
            // The key is split at the first backslash into hive and subkey. A key without one
            // leaves an empty subkey.
            var separator = pattern.Key.IndexOf('\\');
            var hive = separator < 0 ? pattern.Key : pattern.Key.Substring(0, separator);
            var subKey = separator < 0 ? string.Empty : pattern.Key.Substring(separator + 1);
            RegistryKey baseKey;
            // Long and short hive names are both accepted, in any case. Other hives are logged and
            // skipped.
            switch (hive.ToUpperInvariant())
            {
                case "HKEY_CURRENT_USER": case "HKCU": baseKey = Registry.CurrentUser; break;
                case "HKEY_LOCAL_MACHINE": case "HKLM": baseKey = Registry.LocalMachine; break;
                case "HKEY_CLASSES_ROOT": case "HKCR": baseKey = Registry.ClassesRoot; break;
                case "HKEY_USERS": case "HKU": baseKey = Registry.Users; break;
                default:
                    _log?.Warn($"Unknown registry hive in pattern {pattern.Id}: '{pattern.Key}'");
                    return;
            }

            RegistryKeyState state;
            try
            {
                // The key is disposed once the state is made, so the state must not hold on to it.
                using (var key = baseKey.OpenSubKey(subKey))
                {
                    state = StateFactory.CreateRegistryKeyState(pattern, key);
                }
            }
            catch (Exception ex) when (ex is System.Security.SecurityException || ex is UnauthorizedAccessException || ex is IOException)
            {
                _log?.Debug($"Cannot read '{pattern.Key}': {ex.Message}");
                return;
            }

            // Null means the key or the named value is absent, and nothing is reported.
            if (state == null)
            {
                return;
            }

            lock (syncLock)
            {
                results.Add(DELETABLE_REG_GROUP_NAME, state);
            }

            NotificationMediator.InvokeRegistryKeyStateCreated(state);
        }
    }
}
