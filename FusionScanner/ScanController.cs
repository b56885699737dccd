/*
 * Runs a scan through an AsyncScanWorker and relays the worker's finished, progress and cancel
 * callbacks to handlers that callers assign on this controller. The constructor gives the worker
 * private forwarding methods rather than the handlers themselves, so handlers can be set or
 * swapped at any time, and an unset handler makes the relay a no-op. Scan starts the worker, and
 * Cancel reaches it only while a scan is running.
 */
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using AbMft.FileSystemScanner;
using FusionGlobal.Models;
using FusionScanner.AsyncWorker;
using System.Collections.Generic;
using System.IO;

namespace FusionScanner
{
    public class ScanController
    {
        private readonly AsyncScanWorker _scanWorker;
        private ScanFinishedEvent _duplicateScanFinishedEvent;
        private ScanCancelEvent _processCancelEvent;
        private ScanProgressEvent _progressUpdateEvent;

        public bool IsScanActive => _scanWorker.IsActive;

        public ScanFinishedEvent DuplicateScanFinishedEvent
        {
            get => _duplicateScanFinishedEvent;
            set => _duplicateScanFinishedEvent = value;
        }

        public ScanProgressEvent ProgressUpdateEvent
        {
            get => _progressUpdateEvent;
            set => _progressUpdateEvent = value;
        }

        /// <summary>
        /// Cancel Scan Event
        /// </summary>
        public ScanCancelEvent ProcessCancelEvent
        {
            get => _processCancelEvent;
            set => _processCancelEvent = value;
        }

        public ScanController(FusionConfiguration config, ScanAnalytics analytics, IAbLog log, AppInformation appInfo)
        {
            // Binding the private relays here is what lets later assignments to the public handler
            // properties take effect without touching the worker.
            _scanWorker = new AsyncScanWorker(config, analytics, log, appInfo)
            {
                DuplicateScanFinishedEvent = ResultEvent,
                ProgressUpdateEvent = ProgressEvent,
                ProcessCancelEvent = CancelEvent
            };
        }

        private void CancelEvent(ScanAnalytics analytics)
        {
            ProcessCancelEvent?.Invoke(analytics);
        }

        private void ProgressEvent(int progress, ScanAnalytics analytics)
        {
            ProgressUpdateEvent?.Invoke(progress, analytics);
        }

        /// <summary>
        /// The per-drive candidate lists and analytics are passed on unchanged.
        /// </summary>
        private void ResultEvent(Dictionary<DriveInfo, List<FileEntry>> driveCandidates, ScanAnalytics analytics)
        {
            DuplicateScanFinishedEvent?.Invoke(driveCandidates, analytics);
        }

        public void Scan()
        {
            _scanWorker.Execute();
        }

        public void Cancel()
        {
            // Skips an idle worker and one already canceled, so Cancel reaches the worker at most
            // once per active scan.
            if (_scanWorker.IsActive && !_scanWorker.IsCanceled)
                _scanWorker.Cancel();
        }

        public delegate void ScanCancelEvent(ScanAnalytics analytics);
        public delegate void ScanFinishedEvent(Dictionary<DriveInfo, List<FileEntry>> driveCandidates, ScanAnalytics analytics);
        public delegate void ScanProgressEvent(int progress, ScanAnalytics analytics);
    }
}
