/*
 * Sends usage events for the cleaner to telemetry. RecordEvent writes an optional log line and
 * then queues the telemetry call on the thread pool, so callers do not wait for it. The other
 * methods build category, action and label strings from a cleaning mode or result and pass them to
 * RecordEvent. TelemetryCategories supplies the category strings.
 */
using System;
using System.Threading.Tasks;
using AbLog.Commons.Interfaces;
using AbTelemetry;
using RegCleaner.Enums;
using WashAndGo.Api.Model;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Api.Results.ResultTree;

namespace WashAndGo.Api.Helper
{
    public static class TelemetryHelper
    {
        public static void RecordEvent(string category, string action, string label = null, double value = 0.0d,
            bool nonInteractive = false, IAbLog log = null)
        {
            // The label and value appear only when a label is given; e.g. category cleanup, action
            // result:radical:size, label totalMB, value 12.5 and non-interactive log "cleanup :
            // result:radical:size : totalMB= 12.5 [non-interactive]".
            log?.Info(category + " : " + action + (string.IsNullOrWhiteSpace(label) ? ("") : string.Format(" : {0}= {1}", label, value)) +
                      (nonInteractive ? " [non-interactive]" : ""));
            try
            {
                // The task is not awaited, so this method returns before the event is recorded.
                Task.Run(() => AbTelemetryFacade.AddLocalEventTelemetry(category, action, label, value, null, nonInteractive));
            }
            catch (Exception exp)
            {
                log?.Error(@"Telemetry Error", exp);
            }
        }

        public static void RecordException(Exception e, bool handled)
        {
            // No log is passed, so this only reaches telemetry; the handled flag becomes the value
            // 1 or 0 under the label handled, and the event is always non-interactive.
            RecordEvent(TelemetryCategories.Exception, e.GetType().ToString(), "handled", Convert.ToInt32(handled), true);
        }

        public static void RecordCleaningResultTelemetry(CleaningMode cleaningMode, CleaningResultValueObject result, IAbLog log)
        {
            string paramCleanMode = cleaningMode.ToString().ToLower();
            // Actions embed the lower-cased mode name; e.g. Radical gives result:radical:size,
            // result:radical:traces and result:radical:duration.
            RecordEvent(TelemetryCategories.Cleanup, "result:" + paramCleanMode + ":size", "totalMB", result.SizeInMB, true, log);
            RecordEvent(TelemetryCategories.Cleanup, "result:" + paramCleanMode + ":traces", "totalCount", result.Traces, true, log);
            // Duration is rounded to whole seconds, e.g. 12.6 s is sent as 13.
            RecordEvent(TelemetryCategories.Cleanup, "result:" + paramCleanMode + ":duration", "totalSeconds",
                Math.Round(result.Duration.TotalSeconds), true, log);
        }

        public static void RecordCleaningStart(Search currentSearch, CleaningMode cleaningMode, bool isAutoCleanup, IAbLog log)
        {
            string paramCleanMode = cleaningMode.ToString().ToLower();
            RecordEvent(TelemetryCategories.Cleanup, "start:" + paramCleanMode, null, 0, isAutoCleanup, log);

            // Only Radical mode reports which of its four optional cleanings are enabled, and
            // these events pass true for non-interactive rather than isAutoCleanup.
            if (cleaningMode == CleaningMode.Radical)
            {
                RadicalOptionsValueObject options = RadicalOptionsHelper.GetOptionsFromBlacklistManager();
                RecordRadicalOptionTelemetry(options.BrowserPasswordsAndForms, "cleanPasswords", true, log);
                RecordRadicalOptionTelemetry(options.OfficeMetadata, "cleanOfficeMetadata", true, log);
                RecordRadicalOptionTelemetry(options.DownloadFolder, "cleanDownloadFolder", true, log);
                RecordRadicalOptionTelemetry(options.RecycleBin, "cleanRecycleBin", true, log);
            }

            // The registry-cleaner start event is sent only when the mode maps to at least one
            // registry scanner type.
            if (CleaningModeResult.GetRegistryScannerTypesForCleaningMode(cleaningMode) != RegScannerTypes.None)
            {
                RecordEvent(TelemetryCategories.RegistryCleaner, "start", null, 0, isAutoCleanup, log);
            }
        }

        private static void RecordRadicalOptionTelemetry(bool isOptionEnabled, string optionName, bool isAutoCleanup, IAbLog log)
        {
            if (isOptionEnabled)
            {
                RecordEvent(TelemetryCategories.Cleanup, "radical:" + optionName, null, 0, isAutoCleanup, log);
            }
        }
    }

    public static class TelemetryCategories
    {
        public const string Application = "application";
        public const string Scan = "scan";
        public const string Backup = "backup";
        public const string Cleanup = "cleanup";
        public const string Tool = "tool";

        public const string DuplicateFinder = "tool.findDuplicates";
        public const string FolderVisualizer = "tool.folderVisualizer";
        public const string RegistryCleaner = "tool.regCleaner";
        public const string Exception = "exception";
    }
}
