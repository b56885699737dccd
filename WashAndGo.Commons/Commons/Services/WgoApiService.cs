using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AbLog.Commons.Interfaces;
using WashAndGo.Api;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Common.Services;

namespace WashAndGo.Commons.Services
{
  /// <summary>
  /// Runs one scan for junk (WashAndGo.Api's Search over the patterns in WashAndGo.snf beside the program) and
  /// then the cleanup of one cleaning mode (WashAndGo.Api's Cleaner), reporting both through events. The
  /// events are raised on worker threads.
  /// </summary>
  public class WgoApiService
  {
    private readonly IAbLog _log;
    private readonly string _appName;
    private readonly CleaningResultService _cleaningResultService;
    private readonly double _version;
    private readonly Uri _reportLogo;
    private readonly Uri _reportHeader;
    private readonly Uri _reportFooter;
    private readonly Uri _reportWatermark;
    private readonly object _syncLock = new object();

    private Search _search;
    private bool _scanCancelled;
    private Cleaner _cleaner;
    private ReportType _reportType;
    private bool _cleanupFailed;

    /// <summary>
    /// Sender is the running Search, whose counters the listeners read.
    /// </summary>
    public event EventHandler<ScanStatusChangedEventArgs> ScanStatusChanged;

    /// <summary>
    /// Raised once per scan, also after a cancel or an error.
    /// </summary>
    public event EventHandler<ScanFinishedEventArgs> ScanFinished;

    /// <summary>
    /// Raised when a cancel is asked for, before it goes to the search; ScanFinished follows when the
    /// search has stopped.
    /// </summary>
    public event EventHandler ScanCancelled;

    public event EventHandler<WgoApiProgressEventArgs> CleanupProgressChanged;

    public event EventHandler<CleanupFinishedEventArgs> CleanupFinished;

    /// <summary>
    /// The search of the last scan; null before the first.
    /// </summary>
    public Search Search => _search;

    /// <summary>
    /// The cleaner of the last cleanup; null before the first.
    /// </summary>
    public Cleaner Cleaner => _cleaner;

    /// <summary>
    /// The report images (logo of the first page, header, footer, watermark) are used by the PDF
    /// report only.
    /// </summary>
    internal WgoApiService(IAbLog log, string appName, CleaningResultService cleaningResultService, double version, Uri reportLogo, Uri reportHeader, Uri reportFooter, Uri reportWatermark)
    {
      _log = log;
      _appName = appName;
      _cleaningResultService = cleaningResultService;
      _version = version;
      _reportLogo = reportLogo;
      _reportHeader = reportHeader;
      _reportFooter = reportFooter;
      _reportWatermark = reportWatermark;
    }

    /// <summary>
    /// Creates the search of the next scan, which skips the given paths (the cleaning exceptions).
    /// It is returned before it starts, so that the browser check can add the ids of running
    /// browsers to its TemporaryBlacklistedIds; StartScan then starts it.
    /// </summary>
    public Search PrepareScan(IEnumerable<string> searchExceptions, bool isGermanLanguage)
    {
      // The previous search stops following blacklist changes.
      _search?.Dispose();
      _scanCancelled = false;
      _search = new Search(_log, _appName, _syncLock, isGermanLanguage, null, new CancellationTokenSource())
      {
        SearchExceptions = searchExceptions
      };
      _search.ProgressChanged += OnScanProgressChanged;
      _search.Finished += OnScanFinished;
      _search.Failed += OnScanFailed;
      return _search;
    }

    public void StartScan()
    {
      _log?.Info("Starting scan");
      _search.Start();
    }

    public void CancelScan()
    {
      _log?.Info("Cancelling scan");
      _scanCancelled = true;
      ScanCancelled?.Invoke(_search, EventArgs.Empty);
      _search.Cancel();
    }

    /// <summary>
    /// Cleans the selected categories of one cleaning mode result of the last scan. With a backup,
    /// the files go into a new archive in the backup folder, protected by backupPassword when one
    /// is given (else by the program's own password). Afterwards the protocol and the report
    /// (none for ReportType.NO_REPORT) are written beside the archive and the result is stored.
    /// </summary>
    public void StartCleanup(CleaningModeResult cleaningModeResult, bool createBackup, string backupFolder, ReportType reportType, string backupPassword)
    {
      _log?.Info($"Starting cleanup: {cleaningModeResult.CleaningMode}, backup {createBackup}, report {reportType}");
      _search.PrepareRegScannerTypesForCleaning(cleaningModeResult.CleaningMode,
        cleaningModeResult.CleaningCategoryResults.Where(category => !category.IsSelected).ToDictionary(category => category.CleaningCategory, category => category.Items.ToList()));
      var backup = new Backup(_search, backupFolder, _search.IsGermanLanguage, _version)
      {
        UserDefinedPassword = backupPassword
      };
      _reportType = reportType;
      _cleanupFailed = false;
      _cleaner = new Cleaner(_log, _search.GetCleaningInput(cleaningModeResult), backup, createBackup);
      _cleaner.ProgressChanged += OnCleanupProgressChanged;
      _cleaner.Failed += OnCleanupFailed;
      _cleaner.Finished += OnCleanupFinished;
      _cleaner.Start();
    }

    /// <summary>
    /// Stops the cleanup after the backup (when one is being made) and the file being deleted.
    /// </summary>
    public void CancelCleanup()
    {
      _log?.Info("Cancelling cleanup");
      _cleaner.Cancel();
    }

    private void OnScanProgressChanged(object sender, EventArgs e)
    {
      var search = (Search)sender;
      ScanStatusChanged?.Invoke(search, new ScanStatusChangedEventArgs { Status = search.Status, CurrentlyScannedTarget = search.CurrentlyScannedApplicationName });
    }

    private void OnScanFinished(object sender, EventArgs e)
    {
      var search = (Search)sender;
      _log?.Info($"Scan finished{(_scanCancelled ? " (cancelled)" : "")}");
      ScanFinished?.Invoke(search, new ScanFinishedEventArgs { CleaningModeResults = search.CleaningModeResults, Cancelled = _scanCancelled });
    }

    private void OnScanFailed(object sender, EventArgs e)
    {
      var search = (Search)sender;
      _log?.Error("Scan finished with an error");
      ScanFinished?.Invoke(search, new ScanFinishedEventArgs { CleaningModeResults = search.CleaningModeResults, Cancelled = _scanCancelled, FinishedWithError = true });
    }

    private void OnCleanupProgressChanged(object sender, EventArgs e)
    {
      var cleaner = (Cleaner)sender;
      var traces = cleaner.TracesToBeDeletedCount;
      var offset = cleaner.CurrentOffset;
      // E.g. 3 of 4 traces handled: 75. Registry entries found by the scanner may outnumber the
      // counted traces, so the value stops at 100.
      var progress = traces == 0 ? 0 : (int)Math.Min(100, offset * 100 / traces);
      CleanupProgressChanged?.Invoke(this, new WgoApiProgressEventArgs { ProgressValue = progress, TracesToBeDeletedCount = traces, CurrentOffset = offset });
    }

    private void OnCleanupFailed(object sender, EventArgs e)
    {
      _log?.Error("Cleanup finished with an error");
      _cleanupFailed = true;
      OnCleanupFinished(sender, e);
    }

    /// <summary>
    /// Also called for Failed. A failed cleanup writes no protocol and stores no result; a
    /// protocol or report that cannot be written is logged and the result is stored all the same.
    /// </summary>
    private void OnCleanupFinished(object sender, EventArgs e)
    {
      var cleaner = (Cleaner)sender;
      if (!_cleanupFailed)
      {
        try
        {
          WriteProtocolAndReport(cleaner);
        }
        catch (Exception ex)
        {
          _log?.Error("Error while writing the cleaning protocol and report", ex);
        }
        _cleaningResultService.StoreLastCleaningValues(cleaner.Result);
      }
      _log?.Info($"Cleanup finished: {cleaner.Result.Traces} traces, {cleaner.Result.SizeInMB:0.##} MB");
      CleanupFinished?.Invoke(this, new CleanupFinishedEventArgs { FinishedWithError = _cleanupFailed, Result = cleaner.Result });
    }

    /// <summary>
    /// Sets the result's ReportFile when a report is written.
    /// </summary>
    private void WriteProtocolAndReport(Cleaner cleaner)
    {
      ReportBase report = null;
      if (_reportType == ReportType.PDF)
      {
        report = new PDFReport(_log, cleaner, _reportLogo, _reportHeader, _reportFooter, _reportWatermark, cleaner.Backup.IsGermanLanguage, cleaner.CleanedKeys);
      }
      else if (_reportType == ReportType.TEXT)
      {
        report = new TextReport(cleaner, cleaner.Backup.IsGermanLanguage, cleaner.CleanedKeys);
      }
      cleaner.CreateProtocol(report);
    }
  }
}
