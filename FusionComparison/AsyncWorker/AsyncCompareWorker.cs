/*
 * Runs a duplicate-file scan on a BackgroundWorker and reports the outcome through delegate
 * fields. Execute stores the paths and the ScanAnalytics and starts the worker. StartComparing
 * turns the paths into ZlpFileInfo objects, keeps the sizes that occur more than once, and splits
 * the list into chunks of about 500. For each chunk, CompareFiles gathers files of the same size
 * and extension and passes them to FileComparisonService.CompareBulkFiles; each match becomes a
 * DuplicateBlock, kept only when its files carry matching access rules. ReportProgress and
 * WorkerFinished pass progress, completion or cancellation back to the caller, and after a cancel
 * the user may keep the partial results.
 */
using AbLog.Commons.Interfaces;
using AbTelemetry;
using FusionComparison.Services;
using FusionGlobal.Dialogs;
using FusionGlobal.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Windows;
using ZetaLongPaths;

namespace FusionComparison.AsyncWorker
{
    /// <summary>
    /// Holds one BackgroundWorker and the counters it shares across runs, so a second Execute can
    /// only start after IsActive turns false.
    /// </summary>
    public class AsyncCompareWorker
    {
        #region Delegates

        /// <summary>
        /// Receives the percentage that CompareFiles takes from progress.Progress after each bulk
        /// batch.
        /// </summary>
        public delegate void ComparisonProgressEvent(int progress, ScanAnalytics analytics);

        public delegate void ComparisonCancelEvent(ScanAnalytics analytics);
        public delegate void ComparisonFinishedEvent(List<DuplicateBlock> result, ScanAnalytics analytics);
        /// <summary>
        /// Receives the length of the first file in a long batch and the number of files in that
        /// batch; CompareFiles also passes 0, 0.
        /// </summary>
        public delegate void LongProcessEvent(long filesize, int fileCount);
        public delegate void LongProcessFinishedEvent();
        public delegate void LongProcessUpdateEvent(ScanProgress progress);

        #endregion Delegates

        #region Events

        /// <summary>
        /// These are plain delegate fields, not events. ProgressUpdateEvent, ProcessCancelEvent and
        /// DuplicateScanFinishedEvent are called without a null check, so they must be assigned
        /// before Execute.
        /// </summary>
        public ComparisonProgressEvent ProgressUpdateEvent;

        /// <summary>
        /// Called when the run is cancelled, when DoWork throws, and when the user declines the
        /// partial results.
        /// </summary>
        public ComparisonCancelEvent ProcessCancelEvent;
        /// <summary>
        /// Called from CompareFiles when a batch passes the size or count thresholds; only then
        /// does isLongProcess become true.
        /// </summary>
        public LongProcessEvent NotifyForLongProcessEvent;
        public LongProcessFinishedEvent FinishedLongProcessEvent;
        public LongProcessUpdateEvent UpdateLongProcessEvent;
        public ComparisonFinishedEvent DuplicateScanFinishedEvent;

        #endregion Events

        #region Global

        /// <summary>
        /// Getter returns the worker status => worker.IsBusy
        /// </summary>
        public bool IsActive => worker.IsBusy;

        /// <summary>
        /// Setter / getter value to determine if the worker is cancelled
        /// </summary>
        public bool IsCanceled { get; set; }

        /// <summary>
        /// Indexcount of the SplitList function
        /// </summary>
        private const int SPLITLIST_INDEX_COUNT = 500;

        /// <summary>
        /// The same object passed to Execute; the run writes CurrentComparisonSize,
        /// CurrentComparisonCount, PossibleSavings, TotalDuplicates and ProcessCanceled on it, and
        /// every callback receives it.
        /// </summary>
        public ScanAnalytics Analytics { get; private set; }
        /// <summary>
        /// Counts the files handed to bulk comparison. Together with totalSkippedCount it forms
        /// progress.CurrentValue, and it keeps adding across chunks.
        /// </summary>
        private int totalItemCount;

        /// <summary>
        /// File list with the found files (all files of each selected drives
        /// </summary>
        private List<string> fileList;

        /// <summary>
        /// Counts candidate files that were not bulk compared: sizes with one file in a chunk, and
        /// extensions with one file within a size.
        /// </summary>
        private int totalSkippedCount = 0;
        private ResourceDictionary AppResources;
        /// <summary>
        /// Holds the partial mftResults list when DoWork stops for a cancel; WorkerFinished casts
        /// it back to List&lt;DuplicateBlock&gt;.
        /// </summary>
        private object CanceledResults = null;
        /// <summary>
        /// True between a NotifyForLongProcessEvent call and the matching FinishedLongProcessEvent
        /// call; UpdateProcessEvent forwards service progress only while it is set.
        /// </summary>
        private bool isLongProcess = false;

        #endregion Global

        #region Private FusionGlobal

        private readonly IAbLog log = null;
        private readonly FusionConfiguration config = null;
        private readonly FileComparisonService fileComparisonService;
        private readonly BackgroundWorker worker;
        /// <summary>
        /// Shared with FileComparisonService through CompareBulkFiles; MAX_Value grows by the
        /// candidate file count and CurrentValue is set after each bulk batch.
        /// </summary>
        private readonly ScanProgress progress;

        #endregion Private FusionGlobal

        #region Constructors

        /// <summary>
        /// Constructor of the AsyncCompareWorker
        /// </summary>
        /// <param name="configuration">FusionConfiguration object</param>
        /// <param name="log">the AbLog object - used default logger facade</param>
        /// <param name="resources">the WPF ResourceDictionary to access localisation</param>
        public AsyncCompareWorker(FusionConfiguration configuration, IAbLog log, ResourceDictionary resources)
        {
            AppResources = resources;
            this.log = log;
            config = configuration;
            progress = new ScanProgress();
            // Routes the service's progress callbacks through UpdateProcessEvent, which drops them
            // unless a long process is active.
            fileComparisonService = new FileComparisonService(configuration, log)
            {
                UpdateProgressEvent = UpdateProcessEvent
            };

            // ReportProgress needs WorkerReportsProgress, and Cancel's CancelAsync needs
            // WorkerSupportsCancellation.
            worker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };

            // DoWork runs on a pool thread. ProgressChanged and RunWorkerCompleted are raised
            // through the synchronization context that was current when RunWorkerAsync was called.
            worker.DoWork += StartComparing;
            worker.ProgressChanged += ReportProgress;
            worker.RunWorkerCompleted += WorkerFinished;
        }

        #endregion Constructors

        /// <summary>
        /// Method to check if an long process event exists
        /// </summary>
        /// <param name="progress">progress paramter gets invoked by delegate</param>
        private void UpdateProcessEvent(ScanProgress progress)
        {
            // Called by the service during CompareBulkFiles on the worker thread, so the
            // subscriber receives it off the UI thread.
            if (UpdateLongProcessEvent != null && isLongProcess)
            {
                UpdateLongProcessEvent(progress);
            }
        }

        /// <summary>
        /// Method to invoke the Worker and start the comparing process
        /// </summary>
        /// <param name="files">filenames of the dound files</param>
        /// <param name="analytics">the ScanAnalytics object to track the progress</param>
        public void Execute(List<string> files, ScanAnalytics analytics)
        {
            // Both fields are read by StartComparing, so they are set before the worker starts.
            // RunWorkerAsync throws InvalidOperationException while the worker is still busy.
            Analytics = analytics;
            fileList = files;
            worker.RunWorkerAsync();
        }

        #region Background process

        /// <summary>
        /// Worker Event - ProgressChanged
        /// Method to invokes the ProgressUpdateEvent delegate method to update the progress in the UI Layer
        /// </summary>
        /// <param name="sender">BackgroundWorker object</param>
        /// <param name="e">ProgressChanged EventArgs object</param>
        private void ReportProgress(object sender, ProgressChangedEventArgs e)
        {
            log.Debug(e.ProgressPercentage + " %");
            // Runs on the thread that started the worker; the delegate must be assigned.
            ProgressUpdateEvent(e.ProgressPercentage, Analytics);
        }

        /// <summary>
        /// Worker Event - WorkerCompleted
        /// Method to invokes the completed event delegate depending if it is finished or cancelled
        /// </summary>
        /// <param name="sender">BackgroundWorker object</param>
        /// <param name="e">WorkerCompleted EventArgs object</param>
        private void WorkerFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancel takes priority over errors and results; e.Result is not read on this path.
            if (e.Cancelled)
            {
                IsCanceled = true;
                // The dialog appears only when at least one block passed the checks before the
                // cancel.
                if (CanceledResults != null && ((List<DuplicateBlock>)CanceledResults).Count > 0)
                {
                    ContinueCleaningDialog di = null;
                    // Dispatcher.Invoke blocks until the modal dialog closes, so di.Result is set
                    // when the switch reads it.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        di = new ContinueCleaningDialog(AppResources, (string)AppResources["FileFusion.Dialog.ScanCancelDialog.Title"], (string)AppResources["FileFusion.Dialog.ScanCancelDialog.Description"]);
                        di.ShowDialog();
                    });
                    switch (di.Result)
                    {
                        // Yes delivers the partial blocks as a normal finish, and ProcessCanceled
                        // stays unset.
                        case ContinueCleaningDialog.Results.Yes:
                            DuplicateScanFinishedEvent((List<DuplicateBlock>)CanceledResults, Analytics);
                            return;

                        case ContinueCleaningDialog.Results.No:
                        case ContinueCleaningDialog.Results.Cancel:
                            Analytics.ProcessCanceled = true;
                            ProcessCancelEvent(Analytics);
                            return;
                    }
                    return;
                }
                // A cancel with no kept blocks ends without asking.
                Analytics.ProcessCanceled = true;
                ProcessCancelEvent(Analytics);
                return;
            }
            // A comparison that threw has no result: it is logged and ends through the cancel event.
            if (e.Error != null)
            {
                log.Error("Error while comparing files", e.Error);
                ProcessCancelEvent(Analytics);
                return;
            }
            // e.Result is the list set at the end of StartComparing. It is read only when the run
            // was neither cancelled nor failed.
            DuplicateScanFinishedEvent((List<DuplicateBlock>)e.Result, Analytics);
        }

        /// <summary>
        ///Worker Event - DoWork
        ///Compare method for the comparing process - also using the FileComparisionService.CompareBulkFiles method to start the comparing bulk process
        /// </summary>
        /// <param name="sender">BackgroundWorker object</param>
        /// <param name="e">DoWork EventArgs object</param>
        private void StartComparing(object sender, DoWorkEventArgs e)
        {
            // Collects every kept block across all chunks; it becomes CanceledResults on a cancel
            // or e.Result at the end.
            var mftResults = new List<DuplicateBlock>();
            List<ZlpFileInfo> FileInfoList = new List<ZlpFileInfo>();

            // Paths that the ZlpFileInfo constructor rejects are logged and left out; the rest
            // continue.
            foreach (var file in fileList)
            {
                try
                {
                    FileInfoList.Add(new ZlpFileInfo(file));
                }
                catch (Exception ex)
                {
                    log.Error("Cannot convert filepath (" + file + ") into FileInfo object");
                    log.Error(ex.Message);
                }
            }

            // First cancel checkpoint. CanceledResults is still empty here, so WorkerFinished goes
            // straight to the cancel event.
            if (worker.CancellationPending)
            {
                CanceledResults = mftResults;
                e.Cancel = true;
                return;
            }

            // Groups by length and keeps sizes with more than one distinct file. A failing Length
            // read is logged and counts as 0. Example: lengths 10, 10, 20 give one entry {size 10,
            // Values 2}.
            var grouping = FileInfoList.GroupBy(x =>
            {
                try
                {
                    return x.Length;
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                    return 0L;
                }
            }).Select(x => new { size = x.Key, Values = x.Distinct().Count() }).Where(x => x.Values > 1).ToList();

            log.Info("Group and Filter by Size: " + grouping.Count);
            // With the example above, MAX_Value grows by 2, the number of files that share a size.
            progress.MAX_Value += grouping.Sum(x => x.Values);

            // Each chunk ends on a size boundary, so no size spans two chunks.
            List<List<ZlpFileInfo>> fragmentedList = SplitList(FileInfoList);

            for (int i = 0; i < fragmentedList.Count; i++)
            {
                log.Info("List: " + (i + 1) + " / " + fragmentedList.Count);
                if (worker.CancellationPending)
                {
                    CanceledResults = mftResults;
                    e.Cancel = true;
                    return;
                }

                // Picks the sizes that fall in this chunk's length range. With chunk 0 ending at
                // length 100 and chunk 1 ending at 250, chunk 1 handles sizes 101 to 250. These
                // ranges cover every size only when fileList is ordered by ascending length. Any
                // exception logs a warning and leaves that size out.
                var sizeCandidates = grouping.Where(x =>
                {
                    try
                    {
                        if (i == 0)
                        {
                            return x.size <= fragmentedList[i].Last().Length;
                        }
                        else if (i > 0)
                        {
                            return x.size > fragmentedList[i - 1].Last().Length && x.size <= fragmentedList[i].Last().Length;
                        }
                        return false;
                    }
                    catch (Exception ex)
                    {
                        log.Warn(ex.Message);
                        return false;
                    }
                }).ToList();
                // Per-chunk counters that feed the telemetry below.
                var windowsFileCount = 0;
                var ignoredFilesCount = 0;
                foreach (System.Collections.Generic.KeyValuePair<ZlpFileInfo, List<ZlpFileInfo>> items in CompareFiles(fragmentedList[i], sizeCandidates, e)) // item.Key => OriginalFile // item.Value => List of duplicates
                {
                    // if cancel clicked stop process
                    if (worker.CancellationPending)
                    {
                        CanceledResults = mftResults;
                        e.Cancel = true;
                        return;
                    }
                    try
                    {
                        // The dictionary key becomes the first entry of the block, followed by its
                        // duplicates, all selected.
                        List<Duplicate> duplicates = new List<Duplicate> { new Duplicate { FilePath = items.Key.OriginalPath, IsSelected = true } };
                        duplicates.AddRange(GetDuplicateList(items.Value));

                        var db = new DuplicateBlock
                        {
                            BlockName = Path.GetFileName(items.Key.OriginalPath),
                            BlockType = "default",
                            Duplicates = duplicates,
                            IsSelected = true
                        };
                        // A block is kept only when every pair of its files passes the access-rule
                        // check. compared holds the files already used as dup1, so each pair is
                        // checked once, from the first file's side only.
                        bool allow = true;
                        HashSet<Duplicate> compared = new HashSet<Duplicate>();
                        foreach (Duplicate dup1 in db.Duplicates)
                        {
                            // Counts the files visited as dup1; this stops at the first mismatch
                            // in a block.
                            windowsFileCount++;
                            FusionFileSecurity f1Security = new FusionFileSecurity(dup1.FilePath);

                            foreach (Duplicate dup2 in db.Duplicates)
                            {
                                if (!compared.Contains(dup2))
                                {


                                    FusionFileSecurity f2Security = new FusionFileSecurity(dup2.FilePath);
                                    if (dup1 != dup2) // To avoid comparing the same file
                                    {
                                        // first we check if the acl collection are null
                                        if ((f1Security.AclCollection == null && f2Security.AclCollection != null) || (f1Security.AclCollection != null && f2Security.AclCollection == null))
                                        {
                                            ignoredFilesCount++;
                                            allow = false;
                                            break;
                                        }
                                        else if (f1Security.AclCollection != null && f2Security.AclCollection != null)
                                        {
                                            // else check the amount if the different rights are the same
                                            if (f1Security.AclCollection.Count != f2Security.AclCollection.Count)
                                            {
                                                ignoredFilesCount++;
                                                allow = false;
                                                break;
                                            }
                                            // Every rule of the first file needs a rule in the
                                            // second with the same identity value and
                                            // FileSystemRights. AccessControlType and inheritance
                                            // are not compared, so with equal counts, duplicate
                                            // rules on one side can still match.
                                            foreach (System.Security.AccessControl.FileSystemAccessRule acl1 in f1Security.AclCollection)
                                            {
                                                bool found = false;
                                                foreach (System.Security.AccessControl.FileSystemAccessRule acl2 in f2Security.AclCollection)
                                                {
                                                    if (acl1.IdentityReference != null && acl2.IdentityReference != null && acl2.IdentityReference.Value.Equals(acl1.IdentityReference.Value)
                                                        && acl2.FileSystemRights == acl1.FileSystemRights)
                                                    {
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                                if (!found)
                                                {
                                                    ignoredFilesCount++;
                                                    allow = false;
                                                    break;
                                                }
                                            }
                                        }
                                        // Leaves the dup2 loop; the check below then leaves the
                                        // dup1 loop, and the block is dropped.
                                        if (!allow)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            if (!allow)
                                break;
                            compared.Add(dup1);
                        }
                        compared.Clear();
                        if (allow)
                        {
                            mftResults.Add(db);
                        }

                    }
                    catch (ArgumentNullException ex)
                    {
                        log.Error("Couldn´t add entry to mftResults: (key is null) " + ex.Message);
                    }
                    catch (ArgumentException ex)
                    {
                        log.Error("Couldn´t add entry to mftResults: (entry already exists) " + ex.Message);
                    }
                }
                // Sends 0 when both counters are zero or exactly one is zero; otherwise it sends
                // ignored / scanned × 100. For example, 3 ignored of 12 scanned gives 25.
                if (windowsFileCount == 0 && ignoredFilesCount == 0 || (windowsFileCount == 0 ^ ignoredFilesCount == 0))
                {
                    AbTelemetryFacade.AddLocalEventTelemetry("CalculationData", "FusionFilter", "Percentage of ignored files because of different file rights", 0);
                }
                else
                {
                    AbTelemetryFacade.AddLocalEventTelemetry("CalculationData", "FusionFilter", "Percentage of ignored files because of different file rights", (double)ignoredFilesCount / windowsFileCount * 100d);
                }
                AbTelemetryFacade.AddLocalEventTelemetry("CalculationData", "FusionFilter", "Ignored files because of different rights", ignoredFilesCount);
                AbTelemetryFacade.AddLocalEventTelemetry("CalculationData", "FusionFilter", "Overall files scanned for different file rights", windowsFileCount);
            }
            // Becomes RunWorkerCompletedEventArgs.Result, which WorkerFinished casts back to
            // List<DuplicateBlock>.
            e.Result = mftResults;
        }

        /// <summary>
        /// Method to convert the duplicate files into a list of Duplicate objects
        /// </summary>
        /// <param name="values">List of the duplicate files</param>
        /// <returns>returns a List of Duplicate</returns>
        private List<Duplicate> GetDuplicateList(List<ZlpFileInfo> values)
        {
            var duplicates = new List<Duplicate>();
            foreach (var value in values)
            {
                var duplicate = new Duplicate()
                {
                    FilePath = value.OriginalPath,
                    IsSelected = true
                };
                duplicates.Add(duplicate);
            }
            return duplicates;
        }

        /// <summary>
        /// Method to cancel the running worker
        /// </summary>
        public void Cancel() => worker.CancelAsync();

        /// <summary>
        /// Method to compare files by using the size candidates and comparing the filezize of each single item
        /// This method uses the CompareBulkFiles Method if the candidates length is greater than 0 - before splitting the list into small chunks
        /// </summary>
        /// <param name="pathEntries">list with all files (from all selected drives)</param>
        /// <param name="sizeCandidates">filtered list with all filesizes with more than 1 count</param>
        /// <param name="e">BackgroundWorker - DoWorkEventArg</param>
        /// <returns>returns a dictionary with all bulkcompared files - Key is the original file and the value is a list of the duplicates</returns>
        private Dictionary<ZlpFileInfo, List<ZlpFileInfo>> CompareFiles(List<ZlpFileInfo> pathEntries, IEnumerable<dynamic> sizeCandidates
                                                                       , DoWorkEventArgs e)
        {
            // For each candidate size, scans the whole chunk for files of that length, so the work
            // grows with sizes × chunk length.
            var duplicates = new Dictionary<ZlpFileInfo, List<ZlpFileInfo>>();

            for (int i = 0; i < sizeCandidates.Count(); i++)
            {
                // Returns the partial dictionary; StartComparing then sees the same pending cancel
                // and sets CanceledResults itself.
                if (worker.CancellationPending)
                {
                    e.Result = duplicates;
                    e.Cancel = true;
                    break;
                }
                var fcollB = new List<ZlpFileInfo>();
                for (int ij = 0; ij < pathEntries.Count; ij++)
                {
                    try
                    {
                        // A Length read can throw for files that vanished or cannot be read; each
                        // case is logged and the file is left out.
                        if (pathEntries[ij].Length == sizeCandidates.ElementAt(i).size)
                        {
                            fcollB.Add(pathEntries[ij]);
                        }
                    }
                    catch (FileNotFoundException ex)
                    {
                        log.Error(pathEntries[ij].FullName + " - " + ex.Message);
                    }
                    catch (System.Reflection.TargetInvocationException ex)
                    {
                        log.Error(pathEntries[ij].FullName + " - " + ex.Message);
                    }
                    catch (Exception ex)
                    {
                        log.Error(pathEntries[ij].FullName + " - " + ex.Message);
                    }
                }

                // A size needs at least two files in this chunk to be compared; otherwise all its
                // files count as skipped.
                if (fcollB.Count() > 1)
                {
                    log.Info("Bulk Comparing of " + fcollB.Count + fcollB[0].Extension + "  Files (" + sizeCandidates.ElementAt(i).size + ")");
                    // Only extensions with two or more files form batches. For example, 3 .jpg and
                    // 1 .png files give one .jpg batch and add 1 to totalSkippedCount.
                    var splittedCandidates = SplitCandidates(fcollB);
                    var candidateCounter = 0;
                    totalSkippedCount += fcollB.Count - splittedCandidates.Sum(x => x.Values);
                    List<ZlpFileInfo> collection = new List<ZlpFileInfo>();
                    foreach (var type in splittedCandidates)
                    {
                        candidateCounter += type.Values;
                        // This filter ignores case, while SplitCandidates groups by the exact
                        // extension string, so ".JPG" and ".jpg" groups each pick up both
                        // spellings.
                        collection = fcollB.Where(x => Path.GetExtension(x.OriginalPath).Equals(type.type, StringComparison.OrdinalIgnoreCase)).ToList();
                        totalItemCount += collection.Count;
                        try
                        {
                            var bulkCollection = new List<ZlpFileInfo>();
                            bulkCollection.AddRange(collection);
                            // The continue and the break below both still run the finally block,
                            // so progress is reported for every extension group.
                            if (bulkCollection.Count == 0)
                                continue;
                            if (worker.CancellationPending)
                            {
                                break;
                            }
                            Analytics.CurrentComparisonSize = bulkCollection[0].Length;
                            Analytics.CurrentComparisonCount = bulkCollection.Count;
                            // A batch is long when its file length exceeds 1073741824 bytes, when
                            // it exceeds 214748364 with more than 5 files, when it exceeds
                            // 21474836 with more than 100 files, or when it has more than 500
                            // files. For example, 30 files of 300000000 bytes count as long.
                            if ((bulkCollection[0].Length > 1073741824 ||
                                (bulkCollection[0].Length > 214748364 && bulkCollection.Count > 5) ||
                                (bulkCollection[0].Length > 21474836 && bulkCollection.Count > 100) ||
                                (bulkCollection.Count > SPLITLIST_INDEX_COUNT)))
                            {
                                if (NotifyForLongProcessEvent != null)
                                {
                                    isLongProcess = true;
                                    NotifyForLongProcessEvent(bulkCollection[0].Length, bulkCollection.Count);
                                }
                            }
                            else if (FinishedLongProcessEvent != null)
                            {
                                if (isLongProcess)
                                {
                                    isLongProcess = false;
                                    FinishedLongProcessEvent();
                                }
                            }
                            else
                            {
                                NotifyForLongProcessEvent(0, 0);
                            }
                            // Uses the algorithm from the user configuration and passes the worker
                            // and the shared progress object to the service.
                            Dictionary<ZlpFileInfo, List<ZlpFileInfo>> filesB = fileComparisonService.CompareBulkFiles(bulkCollection, config.UserConfig.Algorithm, worker, progress);

                            if (filesB != null)
                            {
                                // Savings add only the duplicates' lengths, while TotalDuplicates
                                // also counts the key file. For example, a key with two 50-byte
                                // duplicates adds 100 bytes and 3.
                                foreach (var f in filesB)
                                {
                                    foreach (var subFile in f.Value)
                                    {
                                        Analytics.PossibleSavings += subFile.Length;
                                    }
                                    if (f.Value.Count > 0)
                                    {
                                        // When a key repeats, the first entry is kept and the
                                        // later one is only logged.
                                        if (!duplicates.ContainsKey(f.Key))
                                        {
                                            duplicates.Add(f.Key, f.Value);
                                        }
                                        else
                                        {
                                            log.Error("Key is already inside Dictionary " + f.Key?.ToString());
                                        }
                                        Analytics.TotalDuplicates += f.Value.Count + 1;
                                    }
                                }
                            }
                        }
                        catch (Exception ie)
                        {
                            log.Error((ie.GetType()?.ToString()) + ": " + ie.Message);
                        }
                        finally
                        {
                            // Runs after every extension group, even on exceptions, so the
                            // percentage keeps moving.
                            progress.CurrentValue = totalItemCount + totalSkippedCount;
                            worker.ReportProgress(progress.Progress);
                        }
                    }
                    // Closes a long-process notification still open after the last extension batch
                    // of this size.
                    if (FinishedLongProcessEvent != null && isLongProcess)
                    {
                        isLongProcess = false;

                        FinishedLongProcessEvent();
                    }
                    log.Debug($"{i + 1} / {sizeCandidates.Count()}");
                }
                else
                {
                    totalSkippedCount += fcollB.Count;
                }
            }
            return duplicates;
        }
        #endregion Background process

        #region Split list methods

        /// <summary>
        /// Method to split the big list (Filecollection with all selected drives > list) into smaller lists with a given size of 500 (default but could be set in constant SPLITLIST_INDEX_COUNT)
        /// </summary>
        /// <param name="bigList">entire filecollection (files from all selected drives)</param>
        /// <returns>return a list of list (small list with 500 entries) that performs a better processing</returns>
        private List<List<ZlpFileInfo>> SplitList(List<ZlpFileInfo> bigList)
        {
            // Cuts the list into chunks of SPLITLIST_INDEX_COUNT items. Each chunk is extended by
            // the following items that share its last item's length, and j moves past them.
            // Example: with 1200 items where indexes 499–503 share a length, chunk 0 covers 0–503
            // and j becomes 504.
            log.Info("start splitting Biglist (" + bigList.Count + " entries)");
            var fragmentedList = new List<List<ZlpFileInfo>>();
            int j;

            j = 0;
            ZlpFileInfo lastItem = null;

            for (int k = 0; j < bigList.Count; k++)
            {
                var subList = new List<ZlpFileInfo>();
                try
                {
                    // GetRange throws ArgumentException when fewer than SPLITLIST_INDEX_COUNT
                    // items remain, so the tail is cut in the catch block.
                    subList = bigList.GetRange(j, SPLITLIST_INDEX_COUNT);
                    var subCount = subList.Count();
                    subList.AddRange(GetSameSizeItems(subList.Last(), bigList));
                    j = j + SPLITLIST_INDEX_COUNT;
                    j += (subList.Count - subCount);
                }
                catch (ArgumentException)
                {
                    // Takes the rest after the previous chunk's last item. If that item sits at
                    // index 1003 of 1200, lastCount is 197 and 196 items from j = 1004 are taken.
                    // When lastItem is null, IndexOf returns -1 and the whole list is taken.
                    int lastCount = bigList.Count - bigList.IndexOf(lastItem);
                    subList = bigList.GetRange(j, (lastCount - 1));
                    // Moving j past the end stops the loop after the tail chunk.
                    j = j + SPLITLIST_INDEX_COUNT;
                }
                finally
                {
                    fragmentedList.Add(subList);
                    if (subList.Count > 0)
                    {
                        lastItem = subList.Last();
                    }
                }
            }
            log.Info("end splitting Biglist! FragmentedList = (" + fragmentedList.Count + " entries)");
            return fragmentedList;
        }

        /// <summary>
        /// Method to split the filecollection into chunks of the same extension (for a better processing in the CompareBulkFiles method)
        /// </summary>
        /// <param name="candidates">filecollection with files (all with the same size)</param>
        /// <returns>a list with an object including a string (extension) and a integer (counter)</returns>
        private IEnumerable<dynamic> SplitCandidates(List<ZlpFileInfo> candidates)
        {
            // Groups by the exact Path.GetExtension string and keeps groups with more than one
            // distinct file. The anonymous objects are read through dynamic as type and Values.
            return candidates.GroupBy(x => Path.GetExtension(x.OriginalPath)).Select(x => new { type = x.Key, Values = x.Distinct().Count() }).Where(x => x.Values > 1).ToList();
        }

        /// <summary>
        /// Method to get the rest of the items by size by using the last item of the current chunk
        /// </summary>
        /// <param name="lastItem">last item in the current chunk</param>
        /// <param name="bigList">entire filecollection (from all selected drives)</param>
        private List<ZlpFileInfo> GetSameSizeItems(ZlpFileInfo lastItem, List<ZlpFileInfo> bigList)
        {
            // Returns the items that directly follow lastItem in bigList and share its length,
            // stopping at the first other length. Missing files are stepped over on both sides.
            // Example: lengths 7 (last), 7, 7, 9 return two items.
            var subList = new List<ZlpFileInfo>();
            var lastItemIndex = bigList.IndexOf(lastItem);
            var fullCollection = true;
            var faultCounter = 0;
            int offset = lastItemIndex;
            while (fullCollection)
            {
                offset++;
                try
                {
                    // Steps back from lastItem over entries whose file no longer exists, so the
                    // reference length comes from an existing file.
                    while (!File.Exists(bigList[lastItemIndex - faultCounter].OriginalPath))
                    {
                        faultCounter++;
                        if (lastItemIndex - faultCounter < 0)
                        {
                            // Null means no existing file lies at or before lastItem; AddRange in
                            // SplitList then throws, and its ArgumentException handler runs.
                            return null;
                        }
                        log.Warn($"{bigList[lastItemIndex - faultCounter + 1].OriginalPath} does not exist. the index will be subtracted by 1");
                    }
                }
                catch (FileNotFoundException ex)
                {
                    log.Error("LastItem does not exist!");
                    log.Error(ex.Message);
                }
                try
                {
                    while (!File.Exists(bigList[offset].OriginalPath)) offset++;
                    // An index past the end of bigList throws ArgumentOutOfRangeException, which
                    // this method does not catch. It reaches SplitList's ArgumentException
                    // handler.
                    if (offset < bigList.Count && bigList[lastItemIndex - faultCounter].Length == bigList[offset].Length)
                    {
                        subList.Add(bigList[offset]);
                    }
                    else
                    {
                        fullCollection = false;
                    }
                }
                catch (FileNotFoundException ex)
                {
                    log.Error(ex.Message);
                }
            }
            return subList;
        }

        #endregion Split list methods
    }
}
