using System;
using System.Collections.Generic;
using WashAndGo.Api;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Api.Model;
using AbLog.Commons.Interfaces;
using WashAndGo.Common.Services;

namespace WashAndGo.Commons.Services
{
  public class WgoApiProgressEventArgs : EventArgs
  {
    /// <summary>
    /// Progress value for the running operation.
    /// </summary>
    public int ProgressValue;
    public long TracesToBeDeletedCount;
    public long CurrentOffset;
  }

  public class ScanStatusChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Current scan state, together with the target being scanned.
    /// </summary>
    public StatusType Status;
    public string CurrentlyScannedTarget;
  }

  public class ScanFinishedEventArgs : EventArgs
  {
    public bool FinishedWithError;
    public bool Cancelled;
    /// <summary>
    /// Cleaning mode results of the finished scan.
    /// </summary>
    public List<CleaningModeResult> CleaningModeResults;
  }

  public class CleanupFinishedEventArgs : EventArgs
  {
    public bool FinishedWithError;
    public CleaningResultValueObject Result;
  }

  /// <summary>
  /// Makes the scan-and-clean service. WashAndGo.Api's reports translate through one static callback, which
  /// is set here for all of them.
  /// </summary>
  public static class WgoApiFactory
  {
    /// <summary>
    /// The results go to cleaningResultService; version is the program's, written into the backup
    /// protocol and the report; the four images are those of the PDF report.
    /// </summary>
    public static WgoApiService CreateWgoApiService(IAbLog log, string appName, CleaningResultService cleaningResultService, ReportBase.TranslateLanguageCallback translate,
      double version, Uri reportLogo, Uri reportHeader, Uri reportFooter, Uri reportWatermark)
    {
      ReportBase.TranslateLanguageRessource = translate;
      return new WgoApiService(log, appName, cleaningResultService, version, reportLogo, reportHeader, reportFooter, reportWatermark);
    }
  }
}
