using System;
using System.Diagnostics;
using AbLog.Commons.Interfaces;

namespace WashAndGo.Api.Helper
{
    /// <summary>
    /// Opens a cleaning report (PDF or text) in the program the system has for it.
    /// </summary>
    public static class ReportHelper
    {
        public static void OpenReportFile(IAbLog log, Uri reportFile)
        {
            OpenReportFile(log, reportFile?.LocalPath);
        }

        public static void OpenReportFile(IAbLog log, string reportFile)
        {
            try
            {
                log?.Info($"Opening report {reportFile}");
                Process.Start(new ProcessStartInfo(reportFile) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                log?.Error($"Report {reportFile} could not be opened", ex);
            }
        }
    }
}
