using AbLog.Commons.Interfaces;
using FusionComparison.AsyncWorker;
using FusionGlobal.Models;
using System.Collections.Generic;
using System.IO;
using AbMft.FileSystemScanner;
using System.Windows;

namespace FusionComparison
{
    /// <summary>
    /// Relays a duplicate comparison to an AsyncCompareWorker and forwards each worker callback to
    /// the matching public delegate field; a field left null just drops that notification.
    /// </summary>
    public class ComparisonController
    {

        // CANCEL (force exit of this program module)
        public delegate void ComparisonCancelEvent(ScanAnalytics analytics);
        private readonly AsyncCompareWorker compareWorker;

        // PROGRESSBAR
        public delegate void ComparisonProgressEvent(int progress, ScanAnalytics analytics);
        public ComparisonProgressEvent ProgressUpdated;
        
        // LONGPROCESS NOTIFICATION
        public delegate void LongProcessEvent(long filesize, int fileCount);
        public delegate void LongProcessFinishedEvent();
        public delegate void LongProcessUpdateEvent(ScanProgress progress);
        public LongProcessEvent NotifyLongProcessEvent;
        public LongProcessUpdateEvent UpdateLongProcessEvent;
        public LongProcessFinishedEvent FinishedLongProcessEvent;

        // FORCE EXIT
        public ComparisonCancelEvent ProcessCanceled;

        // STANDARD EXIT
        public delegate void ComparisonFinishedEvent(List<DuplicateBlock> result, ScanAnalytics analytics);
        public ComparisonFinishedEvent ComparisonFinished;

        // RESOURCES
        private ResourceDictionary AppResources;

        public ComparisonController(FusionConfiguration config, IAbLog log, ResourceDictionary resources)
        {
            // The worker is created once per controller and wired to the private relays here, so
            // later changes to the public delegate fields still reach it without rewiring.
            compareWorker = new AsyncCompareWorker(config, log, resources)
            {
                DuplicateScanFinishedEvent = FinishComparison,
                ProgressUpdateEvent = ProgressUpdate,
                NotifyForLongProcessEvent = NotifyLongProcess,
                FinishedLongProcessEvent = FinishLongProcess,
                ProcessCancelEvent = CancelProcess,
                UpdateLongProcessEvent = LongProgressProcess
            };
        }

        private void LongProgressProcess(ScanProgress progress)
        {
            // Null check is needed because subscribers are optional; invoking an unassigned
            // delegate would throw a NullReferenceException on the worker's callback path.
            if(UpdateLongProcessEvent != null)
            {
                UpdateLongProcessEvent(progress);
            }
        }

        private void CancelProcess(ScanAnalytics analytics)
        {
            if (ProcessCanceled != null)
            {
                ProcessCanceled(analytics);
            }
        }

        private void FinishLongProcess()
        {
            if (FinishedLongProcessEvent != null)
            {
                FinishedLongProcessEvent();
            }
        }

        private void NotifyLongProcess(long filesize, int fileCount)
        {
            if (NotifyLongProcessEvent != null)
            {
                NotifyLongProcessEvent(filesize, fileCount);
            }
        }

        private void FinishComparison(List<DuplicateBlock> result, ScanAnalytics analytics)
        {
            if (ComparisonFinished != null)
            {
                ComparisonFinished(result, analytics);
            }
        }

        /// <summary>
        /// Entry point to compare all given files.
        /// Starts with collecting the paths of all given file objects.
        /// Continues with scanning for duplicate entries.
        /// Starts / Executes AsyncCompareWorker 
        /// </summary>
        /// <param name="entries">Selected files for comparison</param>
        /// <param name="analytics">Analytics of the current scan</param>
        public void Compare(Dictionary<DriveInfo, List<FileEntry>> entries, ScanAnalytics analytics)
        {
            // Drive grouping is flattened away here, so the worker only ever sees plain full
            // paths.
            List<string>  filesToCompare = PrepareFiles(entries);
            compareWorker.Execute(filesToCompare, analytics);
        }
        private void ProgressUpdate(int progress, ScanAnalytics analytics)
        {
            if(ProgressUpdated != null)
            {
                ProgressUpdated(progress, analytics);
            }
        }

        /// <summary>
        /// Collect the full paths of all files of all drives
        /// </summary>
        /// <param name="candidates">valid candidates</param>
        /// <returns>Final list of file paths</returns>
        public List<string> PrepareFiles(Dictionary<DriveInfo, List<FileEntry>> candidates)
        {
            List<string> listOfSelectedFiles = new List<string>();
            // Paths are appended in dictionary and list order with no de-duplication; the same
            // path under two drives would be added twice. An empty dictionary gives an empty list.
            foreach(List<FileEntry> fileList in candidates.Values)
            {
                // A null file list for a drive would throw here.
                foreach(FileEntry file in fileList)
                {
                    listOfSelectedFiles.Add(file.FullPath);
                }
            }
            return listOfSelectedFiles;
        }

        /// <summary>
        /// Cancel the comparison after it was started
        /// </summary>
        public void Cancel()
        {
            // Check if really needed to cancel...
            if (compareWorker.IsActive && !compareWorker.IsCanceled)
            {
                // Signal to cancel the "parse" action
                compareWorker.Cancel();
            }
        }
    }
}
