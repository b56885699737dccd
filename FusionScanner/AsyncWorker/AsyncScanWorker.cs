/*
 * Wraps a BackgroundWorker so that a file scan runs off the caller's thread. The constructor wires
 * DoWork, ProgressChanged and RunWorkerCompleted, Execute starts the work, and ScanSource picks
 * ScanComputer, ScanDrives or ScanFolders by the configured ScanLocation. Progress, the final
 * result or a cancellation go back to the caller through the three delegate fields, each carrying
 * the shared ScanAnalytics. The filter helpers decide which entries survive the blacklist,
 * media-only and file-type steps that the scan methods call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using AbLog.Commons.Interfaces;
using AbMft.FileSystemScanner;
using FusionGlobal.Models;
using FusionGlobal.Helper;
using System.ComponentModel;
using AbCommons.Models;
using FusionScanner.Helper;
using ZetaLongPaths;
using ZetaLongPaths.Native;

namespace FusionScanner.AsyncWorker
{
    internal partial class AsyncScanWorker
    {
        public delegate void ScanProgressEvent(int progress, ScanAnalytics analytics);
        public delegate void ScanCancelEvent(ScanAnalytics analytics);
        public delegate void ScanFinishedEvent(Dictionary<DriveInfo, List<FileEntry>> driveCandidates, ScanAnalytics analytics);

        /// <summary>
        /// Percent reported once setup is done, before the first filter step in ScanComputer and
        /// ScanFolders.
        /// </summary>
        private const int _initializationProgress = 10;
        private readonly BackgroundWorker _worker;
        private readonly FusionConfiguration _config;
        private readonly IAbLog _log;
        private readonly MftHelper _mftScanner;
        private readonly NetworkDriveHelper _networkDriveHelper;
        private readonly List<string> _onlyMediaFilesblacklist = new List<string>();

        public ScanAnalytics Analytics { get; }
        public bool IsActive
        {
            get { return _worker.IsBusy; }
        }
        /// <summary>
        /// Set only when the worker finishes through cancellation; an error leaves it false even
        /// though the cancel event is raised.
        /// </summary>
        public bool IsCanceled { get; private set; }

        /// <summary>
        /// Public delegate fields rather than events, so callers assign or combine handlers
        /// directly; only ProgressUpdateEvent is null-checked before it is used.
        /// </summary>
        public ScanProgressEvent ProgressUpdateEvent = null;
        public ScanCancelEvent ProcessCancelEvent = null;
        public ScanFinishedEvent DuplicateScanFinishedEvent = null;

        
        /// <summary>
        /// The worker is created able to report progress and to support cancellation; without
        /// these, its ReportProgress and CancelAsync calls throw InvalidOperationException. Nothing
        /// runs until Execute.
        /// </summary>
        public AsyncScanWorker(FusionConfiguration configuration, ScanAnalytics analytics, IAbLog log, AppInformation appInfo)
        {
            _log = log;
            Analytics = analytics;
            _config = configuration;
            _mftScanner = new MftHelper();
            _networkDriveHelper = new NetworkDriveHelper(appInfo, log, "");
            _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _worker.DoWork += ScanSource;
            _worker.ProgressChanged += ReportProgress;
            _worker.RunWorkerCompleted += WorkerFinished;
        }

        /// <summary>
        /// Both events are invoked without a null check, so a handler must be attached before
        /// Execute. An exception from the scan arrives here too: it is logged and the scan ends
        /// through the cancel event.
        /// </summary>
        private void WorkerFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                this.IsCanceled = true;
                this.Analytics.ProcessCanceled = true;
                this.ProcessCancelEvent(this.Analytics);
            }
            else if (e.Error != null)
            {
                this._log.Error("Error while scanning for files", e.Error);
                this.ProcessCancelEvent(this.Analytics);
            }
            else
            {
                // Result is the dictionary built by the chosen scan method; a ScanLocation that
                // ScanSource does not handle leaves it null, and null is passed on.
                this.DuplicateScanFinishedEvent((Dictionary<DriveInfo, List<FileEntry>>)e.Result, this.Analytics);
            }
        }

        /// <summary>
        /// Runs as the ProgressChanged handler, logging the percentage and forwarding it together
        /// with the shared analytics.
        /// </summary>
        private void ReportProgress(object sender, ProgressChangedEventArgs e)
        {
            _log.Debug(e.ProgressPercentage+" %");
            this.ProgressUpdateEvent?.Invoke(e.ProgressPercentage, this.Analytics);
        }

        /// <summary>
        /// Runs on the worker thread, and e is passed to the scan methods so they can set e.Cancel
        /// when they stop for a pending cancel.
        /// </summary>
        private void ScanSource(object sender, DoWorkEventArgs e)
        {
            switch (_config.ScanLocation)
            {
                case FusionGlobal.Enums.ScanLocation.RegularComputer:
                    e.Result = ScanComputer(this._config, e);
                    break;
                case FusionGlobal.Enums.ScanLocation.Drives:
                    e.Result = ScanDrives(this._config, e);
                    break;
                case FusionGlobal.Enums.ScanLocation.Folders:
                    e.Result = ScanFolders(this._config, e);
                    break;
            }
        }

        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException while the worker is still busy, so
        /// IsActive shows whether a new start is possible.
        /// </summary>
        public void Execute()
        {
            this._worker.RunWorkerAsync();
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending; the scan stops at its next check and finishes
        /// through the cancel path.
        /// </summary>
        public void Cancel()
        {
            this._worker.CancelAsync();
        }

        /// <summary>
        /// Keeps surviving entries in their input order. An entry is dropped when its name starts
        /// with "$", when its path hits the built-in Windows-folder list, the other built-in list
        /// or the user blacklist, or, with OnlyMediaFiles on, when its extension is in neither the
        /// audio/video list nor the image list.
        /// </summary>
        private List<FileEntry> ApplyBlacklist(List<FileEntry> allEntries)
        {
            List<FileEntry> result = new List<FileEntry>();

            foreach (FileEntry fileEntry in allEntries)
            {
                if (fileEntry.Name.StartsWith("$") || IsBlacklistItem(fileEntry.FullPath, FusionGlobal.Filter.Blacklists.GetBlackLists().WINDOWS_FOLDER_BLACKLIST) || IsBlacklistItem(fileEntry.FullPath, FusionGlobal.Filter.Blacklists.GetBlackLists().OTHER_BLACKLIST))
                {
                    continue;
                }
                else
                {
                    if (this._config.UserConfig != null && this._config.UserConfig.Blacklist != null && this._config.UserConfig.Blacklist.Count > 0 && IsBlacklistItem(fileEntry.FullPath, _config.UserConfig.Blacklist.ToArray()))
                    {
                        continue;
                    }

                    if (this._config.UserConfig.OnlyMediaFiles)
                    {
                        List<string> blacklistItems = new List<string>();
                        blacklistItems.AddRange(FusionGlobal.Filter.FilterList.AUDIOS_VIDEOS);
                        blacklistItems.AddRange(FusionGlobal.Filter.FilterList.IMAGES);

                        if (IsNotMediaItem(fileEntry.FullPath, blacklistItems))
                        {
                            continue;
                        }
                    }

                    result.Add(fileEntry);
                }
            }
            return result;
        }

        /// <summary>
        /// Matches when the path starts with or contains an item, both case-insensitively, so an
        /// item matches anywhere in the path, e.g. item "cache" matches "D:\App\Cache\x.dat".
        /// </summary>
        private bool IsBlacklistItem(string path, string[] blacklist)
        {
            foreach (string item in blacklist)
            {
                if (path.StartsWith(item, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                if (path.ToLower().Contains(item.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false as soon as the path ends with a dot plus a listed extension, ignoring
        /// case, e.g. item "mp4" matches "clip.MP4"; an empty list makes every path a non-media
        /// item.
        /// </summary>
        private bool IsNotMediaItem(string path, List<string> blacklist)
        {
            foreach (string item in blacklist)
            {
                if (path.EndsWith("." + item, StringComparison.OrdinalIgnoreCase))
                {

                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A plain case-insensitive suffix test; unlike IsNotMediaItem it adds no dot, so each item
        /// is compared exactly as stored.
        /// </summary>
        private bool IsFilterItem(string path, string[] fileList)
        {
            foreach (string item in fileList)
            {
                if (path.EndsWith(item, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Merges the extensions of every filter into one list, ignoring FilterType, and keeps each
        /// entry whose path ends with any of them, in input order; when no filter has extensions
        /// the result is empty.
        /// </summary>
        private List<FileEntry> ApplyFiletypeFilter(List<FileEntry> allEntries, List<FusionGlobal.Filter.FileFilter> filters)
        {
            List<FileEntry> result = new List<FileEntry>();
            List<string> fileTypeList = new List<string>();

            foreach (FusionGlobal.Filter.FileFilter filter in filters)
            {
                fileTypeList.AddRange(filter.FileExtensions);
            }

            for (int i = 0; i < allEntries.Count; i++)
            {
                if (IsFilterItem(allEntries[i].FullPath, fileTypeList.ToArray()))
                {
                    result.Add(allEntries[i]);
                } else
                {
                    continue;
                }
            }

            return result;
        }

       
    }
}
