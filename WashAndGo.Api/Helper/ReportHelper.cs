using System;
using System.Diagnostics;
using System.IO;
using AbLog.Commons.Interfaces;
using ICSharpCode.SharpZipLib.Zip;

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

        /// <summary>
        /// A report archive ("&lt;archive&gt;.pdf.zip", ".txt.zip") is unpacked into a temporary folder
        /// and the report in it is opened; any other file opens as it is.
        /// </summary>
        public static void OpenReportFile(IAbLog log, string reportFile)
        {
            try
            {
                log?.Info($"Opening report {reportFile}");
                if (string.Equals(Path.GetExtension(reportFile), ".zip", StringComparison.OrdinalIgnoreCase))
                {
                    var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    new FastZip().ExtractZip(reportFile, folder, null);
                    reportFile = Directory.GetFiles(folder)[0];
                }

                Process.Start(new ProcessStartInfo(reportFile) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                log?.Error($"Report {reportFile} could not be opened", ex);
            }
        }
    }
}
