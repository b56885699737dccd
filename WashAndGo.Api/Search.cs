/*
 * Runs a pattern-based cleanup scan in the background and keeps running totals of the files and
 * registry keys it finds. StartInternal queues a worker that starts the registry scanner and then
 * calls Worker, which runs WorkerThreadMethod on its own thread: that method builds an action
 * performer, subscribes to its notification mediator and blocks until the performer reports its
 * Done step. Mediator callbacks update shared counters while the scan runs, and the full
 * statistics are recomputed from the newest results whenever results arrive or the permanent or
 * temporary blacklist changes, using a dirty flag and a one-slot semaphore. After the scan,
 * GetCleaningInput merges pattern-based registry keys, registry scanner findings and the
 * blacklists; _activeRegScanners, which decides which scanner findings count, is only set by
 * PrepareRegScannerTypesForCleaning. A static, lock-guarded cache holds a tree of all application
 * patterns shared by every instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SollaRen;
using SollaRen.Models.Enums;
using AbCommons.Helper;
using AbLog.Commons.Interfaces;
using ChuckCore.Collections;
using ChuckCore.Model;
using ChuckCore.Model.Datatypes;
using ChuckCore.Model.Enums;
using ChuckCore.Model.Patterns;
using ChuckCore.Model.Results;
using ChuckCore.Perform;
using ChuckCore.Perform.StateFactories;
using DriveScan.EventArgs;
using RegCleaner;
using RegCleaner.Enums;
using WashAndGo.Api.Model;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Api.Results.Blacklist;
using WashAndGo.Api.Results.ResultTree;

namespace WashAndGo.Api
{
	public class Search : ProgressItemCancelable, IDisposable
	{
		/// <summary>
		/// Raised only when the worker ends with an OperationCanceledException, and on that
		/// thread-pool thread.
		/// </summary>
		public event EventHandler Cancelled;
		/// <summary>
		/// Relative path that CreateNewActionPerformer joins to the application base directory, so
		/// the current working directory does not matter.
		/// </summary>
		private const string CONFIG_FILE_PATH = ".\\WashAndGo.snf";
		/// <summary>
		/// Free-space limit in megabytes; DiskSpaceTooLowForSqliteDatabase multiplies it by
		/// MEGABYTE_FACTOR before comparing with the free bytes.
		/// </summary>
		private const long RAM_DB_SPACE = 400L;
		private readonly string _applicationName;
		/// <summary>
		/// Set to true in the constructor and copied to the mediator before any handler is
		/// attached.
		/// </summary>
		private readonly bool _invokeEventsSynchronus;
		private readonly int? _deletionDayThreshold;
		private readonly CancellationTokenSource _cancellationTokenSource;
		/// <summary>
		/// Guards the lazy build of _allSoftwares so concurrent callers build the tree once.
		/// </summary>
		private static readonly object _allSoftwaresSyncLock = new object();
		/// <summary>
		/// Static, so the first instance or caller that builds it decides its content for all later
		/// ones; nothing in this class resets it.
		/// </summary>
		private static IResultTreeNode _allSoftwares;
		/// <summary>
		/// Handed to the performer as the set of pattern ids the search is limited to.
		/// </summary>
		private readonly IEnumerable<long> _onlySearchThesePatternIds;

		/// <summary>
		/// Used as a concurrent set of lower-cased file names; the byte value is ignored, and its
		/// Count feeds _fileGarbageCount while the scan runs.
		/// </summary>
		private readonly ConcurrentDictionary<string, byte> _garbageFiles = new ConcurrentDictionary<string, byte>();
		/// <summary>
		/// Results whose CreationTime is not later than this are dropped; it starts at construction
		/// time, so results stamped earlier never replace _searchResults.
		/// </summary>
		private DateTime _lastWgoResultsCreationDate = DateTime.Now;
		private WgoResults _searchResults;

		internal WgoResults SearchResults => _searchResults;
		private readonly object _syncLockBadKeys = new object();
		private readonly object _refreshThreadsSyncLock = new object();
		private readonly object _refreshStatisticsSyncLock = new object();
		private readonly object _cachedBlacklistedIdsLock = new object();
		/// <summary>
		/// One slot, so background statistic refreshes run one after another.
		/// </summary>
		private readonly Semaphore _sem = new Semaphore(1, 1);
		private RegScannerTypes _activeRegScanners;

		/// <summary>
		/// Session-only exclusions; every change raises ListChanging, which marks the statistics
		/// dirty, and GetAllBlacklistedIds merges these ids into the permanent blacklist.
		/// </summary>
		private readonly SynchronizedList<long> _temporaryBlacklistedIds = new SynchronizedList<long>(0);

		/// <summary>
		/// Dirty flag guarded by _refreshStatisticsSyncLock: false means RefreshStatisticsSync must
		/// recompute.
		/// </summary>
		private bool _statisticsAreClean;
		private int _fileGarbageCount = 0;
		/// <summary>
		/// Count of queued or running refresh jobs, guarded by _refreshThreadsSyncLock.
		/// </summary>
		private int _refreshThreadsWorking;
		private int _backupableFiles = 0;
		private int _registryKeysFound = 0;
		private long _filesScannedIntoDatabaseCount = 0;
		private long _fileTracesCount = 0;
		private long _fileGarbageBytes = 0;
		private List<CleaningModeResult> _cleaningModeResults = new List<CleaningModeResult>();
		/// <summary>
		/// Read by ScanRegistry when the scan starts, so SetCleaningMode has to be called before
		/// Start to affect which registry scanners run.
		/// </summary>
		private CleaningMode _cleaningMode = CleaningMode.Radical;

		/// <summary>
		/// Set by ActionFinished on the Done step; WorkerThreadMethod waits on it.
		/// </summary>
		private AutoResetEvent _areWaitForResults;
		/// <summary>
		/// Set by WorkerThreadMethod in its finally block; Worker waits on it.
		/// </summary>
		private AutoResetEvent _areWorker;
		/// <summary>
		/// Captured on the worker thread and rethrown by Worker, so StartInternal's handlers see it
		/// on the caller's side.
		/// </summary>
		private Exception _workerException;
		private IPerformer _actionPerformer;
		/// <summary>
		/// Blacklist snapshot taken on the first FileStateCreated callback and reused for later
		/// ones, guarded by _cachedBlacklistedIdsLock.
		/// </summary>
		private IDictionary<long, bool> _cachedBlacklistedIds;

		/// <summary>
		/// Guarded by _syncLockBadKeys and replaced as a whole by RefreshStatisticsSync.
		/// </summary>
		private List<RegistryKeyState> _deletableRegistryKeyStates;

		/// <summary>
		/// syncLock is shared with the caller: it is passed to the performer's Execute and held
		/// while results are swapped in WashAndGoResultsCreated.
		/// </summary>
		public Search(IAbLog log, string applicationName, object syncLock, bool isGermanLanguage, int? deletionDayThreshold, CancellationTokenSource cts)
			: base(log)
		{
			_applicationName = applicationName;
			SyncLock = syncLock;
			IsGermanLanguage = isGermanLanguage;
			_deletionDayThreshold = deletionDayThreshold;
			_cancellationTokenSource = cts;
			RegScanner = new RegScanner(Log, ApplicationPathHelper.GetApplicationLocalAppDataPath("Obrotia", _applicationName));
			_invokeEventsSynchronus = true;
			_temporaryBlacklistedIds.ListChanging += TemporaryBlacklistedIdsChanging;
			Status = StatusType.NotStarted;
		}

		public bool IsGermanLanguage { get; set; }
		public IEnumerable<string> SearchExceptions { get; set; }
		public bool QuickSearch { get; set; }

		/// <summary>
		/// When no performer exists yet, null is passed to the parser.
		/// </summary>
		public string CurrentlyScannedApplicationName => ResultTreeNode.ParseWgoApplicationTreeNodeName(_actionPerformer?.NotificationMediator.ScanStatus.ApplicationName, IsGermanLanguage);

		public string CurrentFilesystemOrRegistrySearchLocation => _actionPerformer?.NotificationMediator.ScanStatus.AdditionalInfo;

		public RegScanner RegScanner { get; }

		internal object SyncLock { get; set; }

		/// <summary>
		/// The token is cancelled in both branches; Abort is only possible once WorkerThreadMethod
		/// has created the performer.
		/// </summary>
		public override void Cancel()
		{
			if (_actionPerformer == null)
			{
				Log?.Warn("ActionPerformer was null!. Cancelling search");
				_cancellationTokenSource.Cancel();
				return;
			}

			Log?.Info("Cancelling search");
			_cancellationTokenSource.Cancel();
			_actionPerformer.Abort();
		}

		/// <summary>
		/// The scan runs at the priority of the thread that calls Start.
		/// </summary>
		public override void Start()
		{
			Start(Thread.CurrentThread.Priority);
		}

		/// <summary>
		/// Returns at once; progress and completion are reported through Status and the progress
		/// event.
		/// </summary>
		public void Start(ThreadPriority priority)
		{
			ThreadPool.QueueUserWorkItem(delegate { StartInternal(priority); });
		}

		/// <summary>
		/// Completes only when the whole scan, including the wait for the worker, has finished.
		/// </summary>
		public async Task StartAsync(ThreadPriority priority)
		{
			await Task.Run(() => StartInternal(priority));
		}

		/// <summary>
		/// A null state is ignored; adding the id raises ListChanging and so queues a statistics
		/// refresh.
		/// </summary>
		public void IgnoreRegistryKeyStatesTemporary(RegistryKeyState registryKeyState)
		{
			if (registryKeyState == null)
			{
				return;
			}

			_temporaryBlacklistedIds.Add(registryKeyState.RegistryKeyPattern.Id);
		}

		/// <summary>
		/// Hands out the live list, not a copy, and an empty list before the first statistics
		/// refresh.
		/// </summary>
		private List<RegistryKeyState> GetDeletableRegistryKeyStatesFromPatterns()
		{
			lock (_syncLockBadKeys)
			{
				if (_deletableRegistryKeyStates == null)
				{
					return new List<RegistryKeyState>();
				}

				return _deletableRegistryKeyStates;
			}
		}

		/// <summary>
		/// Queues two pool items, the scan itself and a progress pump that fires every 100 ms, then
		/// blocks until the scan signals workerDone. Status ends as Done unless the worker's catch
		/// set Error; a cancelled scan therefore also ends as Done.
		/// </summary>
		private void StartInternal(ThreadPriority priority)
		{
			try
			{
				Status = StatusType.Started;
				var workerDone = new AutoResetEvent(initialState: false);
				ThreadPool.QueueUserWorkItem(delegate
				{
					try
					{
						Thread.CurrentThread.Priority = priority;
						// Its return value is not awaited, so Worker follows right away.
						ScanRegistry();
						Worker();
					}
					catch (OperationCanceledException)
					{
						Log?.Info($"Scan cancelled");
						Cancelled?.Invoke(this, EventArgs.Empty);
					}
					catch (Exception ex)
					{
						Log?.Error("Error while scanning for patterns.", ex);
						Status = StatusType.Error;
					}
					finally
					{
						workerDone.Set();
					}
				});
				// Captured by the pump's closure; the pump raises progress at least once and stops
				// within about 100 ms after this turns false.
				bool running = true;
				ThreadPool.QueueUserWorkItem(delegate
				{
					do
					{
						base.InvokeProgressChangedEvent();
						Thread.Sleep(100);
					}
					while (running);
				});
				workerDone.WaitOne();
				running = false;
				if (Status != StatusType.Error)
				{
					Status = StatusType.Done;
				}
			}
			catch (Exception ex)
			{
				Log?.Error("Error during Scan for patterns", ex);
			}
		}

		/// <summary>
		/// Builds cleaning input from the pattern-based key states, the registry scanner findings
		/// filtered by _activeRegScanners and the blacklists. If the Registry category exists and
		/// is unselected, each of its key pattern ids is added to the temporary blacklist, and each
		/// add queues a refresh.
		/// </summary>
		public CleaningInput GetCleaningInput(CleaningModeResult cleaningModeResult)
		{
			var registryCleaningCategory = GetBadRegistryKeysBasedOnCleaningModeResult(GetDeletableRegistryKeyStatesFromPatterns(), cleaningModeResult);
			var regCleanerBadKeys = GetBadRegistryKeysBasedOnRegScannerType(_activeRegScanners, RegScanner.FoundBadKeys).ToList();

			var cleaningCategoryResult = cleaningModeResult.CleaningCategoryResults.Find(x => x.CleaningCategory == CleaningCategory.Registry);
			if (cleaningCategoryResult != null && !cleaningCategoryResult.IsSelected)
			{
				foreach (var registryKeyState in cleaningCategoryResult.RegistryKeyStates)
				{
					TemporaryBlacklistedIds.Add(registryKeyState.Pattern.Id);
				}
			}

			// GetAllBlacklistedIds runs after the adds above, so the ids just added are included.
			var result = new CleaningInput(
				cleaningModeResult,
				registryCleaningCategory,
				regCleanerBadKeys,
				_activeRegScanners,
				GetAllBlacklistedIds(),
				TemporaryBlacklistedIds,
				RegScanner.IgnoreKeyList
			);

			if (Log != null)
			{
				var logSb = new StringBuilder();
				logSb.AppendLine("= Internal search results: =");
				logSb.AppendLine($@"Blacklist: {ResultBlacklistManager.GetBlacklistLogInfo(result.BlacklistedIds)}");
				logSb.AppendLine($@"Temp Blacklist: {result.TemporaryBlacklistedIds.Count()}");
				// Compares the combined bad-key count with its two sources: the pattern-based keys
				// and the registry scanner's total.
				logSb.AppendLine($@"Bad Keys: {result.BadKeysFromPatterns.Count()} (patterns: {registryCleaningCategory.Count}, RegCleaner: {RegScanner.BadRegistryKeysCount})");
				logSb.AppendLine($@"Ignored Keys: {result.IgnoreKeyList.Count()}");

				Log.Info(logSb.ToString());
			}

			return result;
		}

		public void SetCleaningMode(CleaningMode cleaningMode)
		{
			_cleaningMode = cleaningMode;
		}

		/// <summary>
		/// Runs WorkerThreadMethod on a dedicated Normal-priority thread and blocks until it
		/// signals. Rethrowing the captured exception lets StartInternal raise Cancelled for an
		/// OperationCanceledException and set Error for anything else.
		/// </summary>
		protected override void Worker()
		{
			_areWorker = new AutoResetEvent(initialState: false);
			_workerException = null;
			new Thread(WorkerThreadMethod)
			{
				Priority = ThreadPriority.Normal
			}.Start();
			_areWorker.WaitOne();
			if (_workerException != null)
			{
				throw _workerException;
			}
		}

		/// <summary>
		/// Detaches from the blacklist manager and the temporary list so later changes no longer
		/// queue refreshes for this instance.
		/// </summary>
		public void Dispose()
		{
			UnregisterAtBlacklistManager();
			_temporaryBlacklistedIds.ListChanging -= TemporaryBlacklistedIdsChanging;
		}

		/// <summary>
		/// Unions the findings of every scanned type whose flag is in selectedRegScannerTypes.
		/// Example: selecting SoftwareIssue and ActiveX merges those two sets, and keys that
		/// compare equal appear once.
		/// </summary>
		public static HashSet<BadRegistryKey> GetBadRegistryKeysBasedOnRegScannerType(RegScannerTypes selectedRegScannerTypes, Dictionary<RegScannerTypes, HashSet<BadRegistryKey>> scanResults)
		{
			var result = new HashSet<BadRegistryKey>();
			if (selectedRegScannerTypes == RegScannerTypes.None)
			{
				return result;
			}

			foreach (var scannedType in scanResults.Keys.Where(type => selectedRegScannerTypes.HasFlag(type)))
			{
				result.UnionWith(scanResults[scannedType]);
			}

			return result;
		}

		/// <summary>
		/// Builds the tree once under the lock: a throwaway performer with a fresh token, no
		/// pattern filter, no day threshold and IgnoredIds as exceptions supplies the patterns.
		/// Application categories at any depth whose name does not start with "[" are kept, sorted
		/// and wrapped as ROOT, then SEARCH, then the applications; appName and log matter only on
		/// the first call.
		/// </summary>
		public static IResultTreeNode GetAllSoftwares(string appName, IAbLog log)
		{
			lock (_allSoftwaresSyncLock)
			{
				if (_allSoftwares == null)
				{
					log?.Info($"Starting to load software patterns...");

					var applicationPatterns = GetAllCategoryPatterns(CreateNewActionPerformer(
							appName,
							log,
							new CancellationTokenSource().Token,
							new List<long>(),
							null,
							IgnoredIds.Select(p => p.ToString()).ToList()).Patterns.OfType<CCategoryPattern>().ToList())
						.Where(element => element.PatternType == PatternType.Application && !element.Name.StartsWith("["))
						.Select(category => new CPatternAsIResultTreeNode(category, log)).Cast<IResultTreeNode>()
						.ToList();

					applicationPatterns.Sort();
					var resultTreeNode = new ResultTreeNode(log, TreeNodeNames.SEARCH_NODE_NAME, applicationPatterns, false, null);
					_allSoftwares = new ResultTreeNode(log, TreeNodeNames.ROOT_NODE_NAME, new List<ResultTreeNode> { resultTreeNode }, false, null);

					log?.Info($"Done loading software patterns.");
				}
			}

			return _allSoftwares;
		}

		/// <summary>
		/// If any direct children are applications, returns only those and does not descend
		/// further; otherwise recurses into every child. Example: for ROOT, then SEARCH, then
		/// applications, ROOT has none, so the applications under SEARCH are returned.
		/// </summary>
		public static List<IResultTreeNode> GetAllApplications(IResultTreeNode resultsTree)
		{
			var result = resultsTree.ChildNodes.Where(item => item.TreeNodeType == ResultTreeNodeType.APPLICATION).ToList();
			if (result.Count == 0)
			{
				var childrenWithoutApplications = resultsTree.ChildNodes.Where(item => item.TreeNodeType != ResultTreeNodeType.APPLICATION).ToList();
				foreach (IResultTreeNode resultTreeNode in childrenWithoutApplications)
				{
					var children = GetAllApplications(resultTreeNode);
					result.AddRange(children);
				}
			}

			return result;
		}

		/// <summary>
		/// When several applications share an Id, the first one found is kept.
		/// </summary>
		public static Dictionary<long, IResultTreeNode> GetAllApplicationsInDictionary(IResultTreeNode resultsTree)
		{
			var result = new Dictionary<long, IResultTreeNode>();
			var allApplications = GetAllApplications(resultsTree);

			foreach (IResultTreeNode resultTreeNode in allApplications)
			{
				if (!result.ContainsKey(resultTreeNode.Id))
				{
					result.Add(resultTreeNode.Id, resultTreeNode);
				}
			}

			return result;
		}

		/// <summary>
		/// Static and shared by all instances; GetAllSoftwares turns these ids into strings and
		/// passes them as search exceptions.
		/// </summary>
		public static SynchronizedList<long> IgnoredIds { get; set; } = new SynchronizedList<long>(0);

		public static void ResetAllBlackListedIds(IAbLog log)
		{
			ResultBlacklistManager.Instance(log).ResetAllValues();
		}

		/// <summary>
		/// Starts from the manager's blacklist and sets each temporary id to true, which overrides
		/// a false entry for the same id.
		/// </summary>
		public IDictionary<long, bool> GetAllBlacklistedIds()
		{
			var blacklistedPatternIds = ResultBlacklistManager.Instance(Log).GetBlacklistedPatternIds();
			if (_temporaryBlacklistedIds != null)
			{
				Log?.Debug($"Applying {_temporaryBlacklistedIds.Count} temporarily blacklisted entries to permanent blacklist ({ResultBlacklistManager.GetBlacklistLogInfo(blacklistedPatternIds)})...");

				foreach (var id in _temporaryBlacklistedIds)
				{
					blacklistedPatternIds[id] = true;
				}

				Log?.Debug("Applied temporary blacklist. Result: " + ResultBlacklistManager.GetBlacklistLogInfo(blacklistedPatternIds));
			}

			return blacklistedPatternIds;
		}

		/// <summary>
		/// Express never uses registry scanners, and Intensive uses none when Registry is
		/// unselected. Radical starts from the mode's scanner set and subtracts the SoftwareIssue
		/// and ActiveX flags when Registry is unselected, and the complement of those two when
		/// RepairRegistry is unselected.
		/// </summary>
		public void PrepareRegScannerTypesForCleaning(CleaningMode cleaningMode, Dictionary<CleaningCategory, List<string>> unselectedCategories)
		{
			_activeRegScanners = CleaningModeResult.GetRegistryScannerTypesForCleaningMode(cleaningMode);

			switch (cleaningMode)
			{
				case CleaningMode.Express:
					_activeRegScanners = RegScannerTypes.None;
					break;
				case CleaningMode.Intensive:
					if (unselectedCategories != null && unselectedCategories.ContainsKey(CleaningCategory.Registry))
					{
						_activeRegScanners = RegScannerTypes.None;
					}
					break;
				case CleaningMode.Radical:
					if (unselectedCategories != null)
					{
						if (unselectedCategories.ContainsKey(CleaningCategory.Registry))
						{
							_activeRegScanners -= RegScannerTypes.SoftwareIssue | RegScannerTypes.ActiveX;
						}

						if (unselectedCategories.ContainsKey(CleaningCategory.RepairRegistry))
						{
							_activeRegScanners -= ~(RegScannerTypes.SoftwareIssue | RegScannerTypes.ActiveX);
						}
					}
					break;
			}

			Log?.Info($@"Active registry scanners left: {_activeRegScanners}");
		}

		/// <summary>
		/// Errors are only logged, so Dispose continues to the next step.
		/// </summary>
		public void UnregisterAtBlacklistManager()
		{
			try
			{
				ResultBlacklistManager.Instance(Log).BlackListedIdsChanged -= BlackListedIdsChanged;
			}
			catch (Exception e)
			{
				Log?.Error(e);
			}
		}

		public long NumberOfFilesAndDirsToBeDeletedOrChanged => _fileGarbageCount;

		/// <summary>
		/// Falls back to the running _registryKeysFound when the pattern list is empty, then adds
		/// the scanner's bad keys. Example: 0 deletable states, 12 found and 5 bad keys give 17.
		/// </summary>
		public long GetNumberOfRegistryKeysToBeDeletedOrChanged()
		{
			var externalGarbageCount = GetDeletableRegistryKeyStatesFromPatterns().Count;
			if (externalGarbageCount == 0)
			{
				externalGarbageCount = _registryKeysFound;
			}

			return externalGarbageCount + RegScanner.BadRegistryKeysCount;
		}

		public List<CleaningModeResult> CleaningModeResults => _cleaningModeResults;

		/// <summary>
		/// The results of the scan as a tree: ROOT with the node SEARCH, which holds the applications
		/// with their entries. Made anew on each read.
		/// </summary>
		public IResultTreeNode ResultsTree => new WgoResultsToTreeConverter(Log, _searchResults, WgoResultsToTreeConverter.ResultTreeType.AFTER_SEARCH, TemporaryBlacklistedIds).Tree;

		public IPerformer ActionPerformer => _actionPerformer;

		public SynchronizedList<long> TemporaryBlacklistedIds => _temporaryBlacklistedIds;

		/// <summary>
		/// The scanner types come from _cleaningMode at this moment, not from later SetCleaningMode
		/// calls.
		/// </summary>
		protected void ScanRegistry()
		{
			RegScanner.ScanAllAsync(CleaningModeResult.GetRegistryScannerTypesForCleaningMode(_cleaningMode), _cancellationTokenSource.Token);
		}

		/// <summary>
		/// Returns nothing when the Registry category is missing or unselected. Express and
		/// Intensive keep only keys whose category is in the matching preset, while Radical keeps
		/// all. Each state becomes a RegistryLeftovers key split into hive and subkey, with a value
		/// name only for registry values.
		/// </summary>
		private static List<BadRegistryKey> GetBadRegistryKeysBasedOnCleaningModeResult(List<RegistryKeyState> keyStates, CleaningModeResult cleaningModeResult)
		{
			var registryCleaningCategory = cleaningModeResult.CleaningCategoryResults.Find(x => x.CleaningCategory == CleaningCategory.Registry);
			if (registryCleaningCategory == null || !registryCleaningCategory.IsSelected)
			{
				return new List<BadRegistryKey>();
			}

			var result = new List<BadRegistryKey>();
			foreach (var keyState in keyStates)
			{
				if (cleaningModeResult.CleaningMode == CleaningMode.Express && !CleaningSelectionPresets.DontIgnoreExpress.Contains(keyState.RegistryKeyPattern.CategoryId))
				{
					continue;
				}

				if (cleaningModeResult.CleaningMode == CleaningMode.Intensive && !CleaningSelectionPresets.DontIgnoreIntensive.Contains(keyState.RegistryKeyPattern.CategoryId))
				{
					continue;
				}

				var hiveName = RegistryHives.GetRegistryHiveName(keyState.Key);
				var subkeyName = RegistryHives.GetRegistrySubkey(keyState.Key);
				var valueName = keyState.IsRegistryValue ? keyState.ValueName : string.Empty;
				result.Add(new BadRegistryKey(Problem.ValueMatch, hiveName, subkeyName, valueName, RegScannerTypes.RegistryLeftovers, null));
			}

			return result;
		}

		/// <summary>
		/// Checks the drive holding the local application data folder, taking the first character
		/// of its root as the drive name; an empty path counts as enough space.
		/// </summary>
		private static bool DiskSpaceTooLowForSqliteDatabase()
		{
			var directoryInfo = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

			if (!string.IsNullOrEmpty(directoryInfo.FullName))
			{
				var driveInfo = new DriveInfo(directoryInfo.Root.FullName[0].ToString());
				return driveInfo.AvailableFreeSpace < RAM_DB_SPACE * ResultFunctions.MEGABYTE_FACTOR;
			}

			return false;
		}

		/// <summary>
		/// Flattens the tree so each category comes right before all of its descendants.
		/// </summary>
		private static IEnumerable<CCategoryPattern> GetAllCategoryPatterns(IEnumerable<CCategoryPattern> firstLevelCategoryPatterns)
		{
			var result = new List<CCategoryPattern>();
			foreach (var category in firstLevelCategoryPatterns)
			{
				result.Add(category);
				result.AddRange(category.RecursivelyGetChildCategories());
			}

			return result;
		}

		/// <summary>
		/// The executable's file name from the first command-line argument is used when appName is
		/// null, and a null exception list becomes empty.
		/// </summary>
		private static IPerformer CreateNewActionPerformer(string appName, IAbLog log, CancellationToken token, IEnumerable<long> onlySearchThesePatternIds, int? deletionDayThreshold, List<string> searchExceptions = null)
		{
			var filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CONFIG_FILE_PATH);
			var fileInfo = new FileInfo(Environment.GetCommandLineArgs()[0]);
			var appNameToUse = appName ?? fileInfo.Name;
			if (searchExceptions == null)
			{
				searchExceptions = new List<string>();
			}

			return new ActionPerformer(log, filename, appNameToUse, token, deletionDayThreshold, false, searchExceptions, onlySearchThesePatternIds);
		}

		/// <summary>
		/// The counter lets at most two jobs be pending or running; a third call returns, because
		/// the queued job reads the dirty flag when it runs and so still sees the change. The
		/// semaphore runs the jobs one at a time, and finally always decrements the counter and
		/// releases the slot.
		/// </summary>
		private void RefreshStatisticsAsync()
		{
			if (_searchResults == null)
			{
				return;
			}

			lock (_refreshThreadsSyncLock)
			{
				// if one thread is running, queue for later execution results in unnecessary additional passes
				if (_refreshThreadsWorking > 1)
				{
					return;
				}

				_refreshThreadsWorking++;
			}

			ThreadPool.QueueUserWorkItem(delegate
			{
				_sem.WaitOne();
				try
				{
					RefreshStatisticsSync();
				}
				catch (Exception ex)
				{
					Log?.Error(ex);
				}
				finally
				{
					lock (_refreshThreadsSyncLock)
					{
						_refreshThreadsWorking--;
						_sem.Release(releaseCount: 1);
					}
				}
			});
		}

		/// <summary>
		/// Marks the statistics clean before computing them, then keeps them clean only if the
		/// results object's hash is unchanged, so results swapped in meanwhile force the next
		/// refresh to recompute.
		/// </summary>
		private void RefreshStatisticsSync()
		{
			if (_searchResults == null)
			{
				return;
			}

			int previousResultHash;
			lock (_refreshStatisticsSyncLock)
			{
				previousResultHash = _searchResults.GetHashCode();
				if (_statisticsAreClean)
				{
					return;
				}

				_statisticsAreClean = true;
			}

			// Every count uses the same blacklist snapshot; backupable files are counted first
			// because the garbage count needs them.
			var blackListedIds = GetAllBlacklistedIds();
			_backupableFiles = ResultFunctions.GetNumberOfBackupableFiles(_searchResults, blackListedIds);
			_fileGarbageCount = ResultFunctions.GetNumberOfGarbageFiles(Log, _searchResults, blackListedIds, _backupableFiles);
			_fileTracesCount = ResultFunctions.GetNumberOfGarbageFileTraces(_searchResults, blackListedIds);
			lock (_syncLockBadKeys)
			{
				_deletableRegistryKeyStates = ResultFunctions.GetDeletableRegistryKeyStates(_searchResults, blackListedIds);
			}
			_registryKeysFound = ResultFunctions.GetDeletableRegistryKeysCount(_searchResults, blackListedIds, true);
			_cleaningModeResults = ResultFunctions.GetCleaningModeResults(Log, _searchResults, RegScanner.FoundBadKeys, blackListedIds);

			lock (_refreshStatisticsSyncLock)
			{
				_statisticsAreClean = _searchResults.GetHashCode() == previousResultHash;
			}

			InvokeProgressChangedEvent();
		}

		/// <summary>
		/// Reads available memory in megabytes from the Memory performance counter; 1100 or more
		/// counts as enough, and any failure counts as not enough.
		/// </summary>
		private bool CheckForEnoughFreeRam()
		{
			try
			{
				var performanceCounter = new PerformanceCounter("Memory", "Available MBytes");
				return performanceCounter.NextValue() >= 1100.0;
			}
			catch (Exception ex)
			{
				Log?.Error("Error checking for RAM!", ex);
				return false;
			}
		}

		/// <summary>
		/// The id and flag are ignored; any change marks the statistics dirty and queues a refresh.
		/// </summary>
		private void BlackListedIdsChanged(object source, long id, bool isblacklisted)
		{
			lock (_refreshStatisticsSyncLock)
			{
				_statisticsAreClean = false;
			}

			RefreshStatisticsAsync();
		}

		private void FileStateCreated(FileState state)
		{
			FileStateCreated(state, false);
		}

		/// <summary>
		/// Skips files from blacklisted patterns and counts each lower-cased name once, adding its
		/// traces and, unless it comes from a content state, its size. The Radical result's
		/// TotalSizeinMB is then the byte total divided by MEGABYTE_FACTOR.
		/// </summary>
		private void FileStateCreated(FileState state, bool fromFileContentState)
		{
			lock (_cachedBlacklistedIdsLock)
			{
				if (_cachedBlacklistedIds == null)
				{
					_cachedBlacklistedIds = GetAllBlacklistedIds();
				}
			}

			if (state.FilePattern.IsBlacklisted(_cachedBlacklistedIds))
			{
				return;
			}

			long size;
			try
			{
				var name = state.GetName().ToLowerInvariant();
				if (!string.IsNullOrEmpty(name) && !_garbageFiles.ContainsKey(name))
				{
					_garbageFiles.TryAdd(name, 0);
					size = state.Size;
					if (fromFileContentState)
					{
						size = 0;
					}

					_fileTracesCount += state.NumberOfCountableEntries;
				}
				else
				{
					return;
				}
			}
			catch (Exception ex)
			{
				Log?.Error(ex);
				return;
			}

			_fileGarbageBytes += size;

			var radicalModeResult = _cleaningModeResults.Find(x => x.CleaningMode == CleaningMode.Radical);
			if (radicalModeResult != null)
			{
				radicalModeResult.TotalSizeinMB = (double)_fileGarbageBytes / ResultFunctions.MEGABYTE_FACTOR;
			}

			_fileGarbageCount = _garbageFiles.Count;
			InvokeProgressChangedEvent();
		}

		/// <summary>
		/// Removes and re-adds the file with zero bytes: its name stays counted, the byte total is
		/// unchanged and its traces are added again; a blacklisted pattern leaves it removed.
		/// </summary>
		private void FileContentStateCreated(FileContentState state)
		{
			FileStateRemoved(state.FileState, true);
			FileStateCreated(state.FileState, true);
		}

		/// <summary>
		/// Counts every key state without a blacklist check; RefreshStatisticsSync later replaces
		/// this with a blacklist-aware count.
		/// </summary>
		private void RegistryKeyCreated(RegistryKeyState state)
		{
			_registryKeysFound++;
			InvokeProgressChangedEvent();
		}

		private void FileStateRemoved(FileState state)
		{
			FileStateRemoved(state, false);
		}

		/// <summary>
		/// Unknown names are ignored; traces are not subtracted and no progress event is raised
		/// here.
		/// </summary>
		private void FileStateRemoved(FileState state, bool fromFileContentState)
		{
			long size;
			try
			{
				var name = state.GetName().ToLowerInvariant();
				if (_garbageFiles.ContainsKey(name))
				{
					size = state.Size;
					if (fromFileContentState)
					{
						size = 0;
					}

					_garbageFiles.TryRemove(name, out _);
				}
				else
				{
					return;
				}
			}
			catch (Exception ex)
			{
				Log?.Error(ex);
				return;
			}

			_fileGarbageBytes -= size;

			var cleaningModeResult = _cleaningModeResults.Find(x => x.CleaningMode == CleaningMode.Radical);
			if (cleaningModeResult != null)
			{
				cleaningModeResult.TotalSizeinMB = (double)_fileGarbageBytes / ResultFunctions.MEGABYTE_FACTOR;
			}

			_fileGarbageCount = _garbageFiles.Count;
		}

		private void NumberFilesScannedChanged(object sender, CreatingDatabaseEventArgs e)
		{
			_filesScannedIntoDatabaseCount = e.NumberOfFilesScanned;
			InvokeProgressChangedEvent();
		}

		/// <summary>
		/// Failures during cancellation are not logged.
		/// </summary>
		private void ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			if (!_cancellationTokenSource.IsCancellationRequested)
			{
				Log?.Fatal(e.Exception);
			}
		}

		private void ActionStarted(ActionStep actionStep)
		{
			Log?.Info($@"Lib Action started: {actionStep}");
		}

		/// <summary>
		/// On Done, detaches the result callbacks, leaving ThreadException and Disposed until
		/// disposal. Statistics are refreshed on this thread before the event is set, so the totals
		/// are ready when the worker returns.
		/// </summary>
		private void ActionFinished(ActionStep actionStep)
		{
			Log?.Info($@"Lib Action finished: {actionStep}");
			if (actionStep == ActionStep.Done)
			{
				if (_actionPerformer != null)
				{
					var notificationMediator = _actionPerformer.NotificationMediator;
					notificationMediator.ActionFinished -= ActionFinished;
					notificationMediator.ActionStarted -= ActionStarted;
					notificationMediator.WashAndGoResultsCreated -= WashAndGoResultsCreated;
					notificationMediator.FileContentStateCreated -= FileContentStateCreated;
					notificationMediator.FileStateCreated -= FileStateCreated;
					notificationMediator.FileStateRemoved -= FileStateRemoved;
					notificationMediator.NumberFilesScannedChanged -= NumberFilesScannedChanged;
					notificationMediator.RegistryKeyStateCreated -= RegistryKeyCreated;
				}

				var refreshStart = DateTime.Now;
				RefreshStatisticsSync();
				var refreshDuration = DateTime.Now - refreshStart;
				Log?.Debug($"Time to refresh stats: {(int)refreshDuration.TotalMilliseconds}ms");
				_areWaitForResults.Set();
			}
		}

		/// <summary>
		/// Resets the counters and adds an empty Radical result that FileStateCreated updates with
		/// the running size. QuickSearch turns off the SQLite database, and an in-memory database
		/// is used when disk space is low or enough RAM is free. The blacklist manager subscription
		/// is added only after the results are in.
		/// </summary>
		private void WorkerThreadMethod()
		{
			try
			{
				Log?.Info(@"WorkerThreadMethod started");

				// Do not create new Performer if we have been cancelled in the meantime
				_cancellationTokenSource.Token.ThrowIfCancellationRequested();

				InvokeProgressChangedEvent();
				_garbageFiles.Clear();
				_fileGarbageBytes = 0L;
				_cleaningModeResults.Clear();

				var emptyResult = new CleaningModeResult(CleaningMode.Radical);
				_cleaningModeResults.Add(emptyResult);

				_fileTracesCount = 0L;
				_registryKeysFound = 0;

				var searchExceptions = GatherSearchExceptions();
				Log?.Info($@"create _actionPerformer: start");
				_actionPerformer = CreateNewActionPerformer(_applicationName, Log, _cancellationTokenSource.Token, _onlySearchThesePatternIds, _deletionDayThreshold, searchExceptions);
				Log?.Info($@"create _actionPerformer: end");

				_actionPerformer.DoNotUseSqliteDatabase = QuickSearch;

				// wait for us to set the mediator's callbacks so we don't miss state creations
				Log?.Info($@"attach mediator: start");
				var mediator = _actionPerformer.NotificationMediator;
				mediator.InvokeEventsSynchronus = _invokeEventsSynchronus;
				_actionPerformer.UseMemoryDatabaseWhenScanningDrives = DiskSpaceTooLowForSqliteDatabase() || CheckForEnoughFreeRam();
				mediator.ActionFinished += ActionFinished;
				mediator.ActionStarted += ActionStarted;
				mediator.ThreadException += ThreadException;
				mediator.Disposed += ActionPerformerDisposed;
				mediator.WashAndGoResultsCreated += WashAndGoResultsCreated;
				mediator.FileContentStateCreated += FileContentStateCreated;
				mediator.FileStateCreated += FileStateCreated;
				mediator.FileStateRemoved += FileStateRemoved;
				mediator.NumberFilesScannedChanged += NumberFilesScannedChanged;
				mediator.RegistryKeyStateCreated += RegistryKeyCreated;
				Log?.Info($@"attach mediator: end");

				// Must exist before Execute, since ActionFinished sets it.
				_areWaitForResults = new AutoResetEvent(initialState: false);

				Log?.Info($@"init ResultBlacklistManager: start");
				IDictionary<long, bool> allBlacklistedIds = GetAllBlacklistedIds();
				_actionPerformer.Execute(SyncLock, allBlacklistedIds, IsGermanLanguage);

				// Blocks until ActionFinished sees the Done step.
				_areWaitForResults.WaitOne();

				ResultBlacklistManager.Instance(Log).BlackListedIdsChanged += BlackListedIdsChanged;
				Log?.Info($@"init ResultBlacklistManager: end");
			}
			catch (OperationCanceledException opEx)
			{
				Log?.Info("Scan cancelled (WorkerThreadMethod)");
				_workerException = opEx;
			}
			catch (Exception ex)
			{
				_workerException = ex;
			}
			finally
			{
				_areWorker.Set();
			}

			Log?.Info(@"WorkerThreadMethod ended");
		}

		/// <summary>
		/// User exceptions are lower-cased and empty ones dropped; not-deletable paths are added
		/// unchanged. Cloud paths from every installed provider are lower-cased and added only
		/// after the loop, so an error in any provider drops them all.
		/// </summary>
		private List<string> GatherSearchExceptions()
		{
			var result = new List<string>();

			Log?.Info(@"init Search exceptions: start");
			if (SearchExceptions != null)
			{
				result.AddRange(SearchExceptions.Where(element => !string.IsNullOrEmpty(element)).Select(element => element.ToLowerInvariant()));
			}

			result.AddRange(NotDeletableItemsBlacklistManager.Instance.GetAllPaths());
			Log?.Info(@"init Search exceptions: end");

			try
			{
				Log?.Info(@"init cloudPaths: start");
				var cloudManager = new SollaRenManager(Log);
				var cloudPaths = new List<string>();

				var cloudProviders = Enum.GetValues(typeof(CloudProvider));
				foreach (CloudProvider cloudProvider in cloudProviders)
				{
					Log?.Info($@"init cloudPaths: Check installation for {cloudProvider}");
					if (cloudManager.IsInstalled(cloudProvider))
					{
						Log?.Info($@"init cloudPaths for {cloudProvider}");
						foreach (var paths in cloudManager.GetPaths(cloudProvider).Values)
						{
							cloudPaths.AddRange(paths);
						}
					}
				}

				if (cloudPaths.Any())
				{
					Log?.Info($"Adding {cloudPaths.Count} cloudPaths:\r\n\t{string.Join("\r\n\t", cloudPaths)}");
					result.AddRange(cloudPaths.Select(x => x.ToLowerInvariant()));
				}
			}
			catch (Exception ex)
			{
				Log?.Error("Error while getting cloud paths", ex);
			}
			finally
			{
				Log?.Info($@"init cloudPaths: end");
			}

			return result;
		}

		/// <summary>
		/// Removes the two handlers that ActionFinished left attached, but only when the sender is
		/// an ActionPerformer.
		/// </summary>
		private void ActionPerformerDisposed(object sender, EventArgs e)
		{
			if (sender is ActionPerformer actionPerformer)
			{
				var notificationMediator = actionPerformer.NotificationMediator;
				notificationMediator.Disposed -= ActionPerformerDisposed;
				notificationMediator.ThreadException -= ThreadException;
			}
		}

		private void TemporaryBlacklistedIdsChanging(object sender, EventArgs e)
		{
			lock (_refreshStatisticsSyncLock)
			{
				_statisticsAreClean = false;
			}

			RefreshStatisticsAsync();
		}

		/// <summary>
		/// Drops results that are not newer than the last ones taken. It holds the shared SyncLock
		/// while swapping the results and refreshing, always taking SyncLock before
		/// _refreshStatisticsSyncLock.
		/// </summary>
		private void WashAndGoResultsCreated(WgoResults results)
		{
			if (results.CreationTime <= _lastWgoResultsCreationDate)
			{
				return;
			}

			_lastWgoResultsCreationDate = results.CreationTime;
			lock (SyncLock)
			{
				lock (_refreshStatisticsSyncLock)
				{
					_statisticsAreClean = false;
					_searchResults = results;
				}

				RefreshStatisticsSync();
			}
		}
	}
}
