using System;

namespace WashAndGo.Api
{
    /// <summary>
    /// Base for the report of a cleaning run (PDFReport, TextReport). The static translation
    /// callback must be set before a report is built.
    /// </summary>
    public abstract class ReportBase
    {
        public delegate string TranslateLanguageCallback(string ressource);

        public static TranslateLanguageCallback TranslateLanguageRessource;

        public abstract void CreateReport(Uri reportFile, bool backupCreated, string version, bool cleaningAborted);
    }
}
