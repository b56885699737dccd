using System;
using System.Collections.Generic;
using WashAndGo.Api;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Api.Model;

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
}
