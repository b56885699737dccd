using AbLog.Commons.Interfaces;
using System;
using System.Linq;
using System.Text;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Api.Model;

namespace WashAndGo.Api.Helper
{
    /// <summary>
    /// Diverse helper functions for logging of Results.
    /// </summary>
    public static class ResultsLogHelper
    {
        /// <summary>
        /// Logs the file sizes for a specific cleaning mode in megabytes.
        /// </summary>
        /// <param name="log">The log to write into.</param>
        /// <param name="headline">The first line to be logged.</param>
        /// <param name="fileSizeResults">The result of the file size request belonging to a specific cleaning mode.</param>
        /// <remarks>A method using CleaningModeResult exists separately to handle normal and cached versions.</remarks>
        public static void LogCleaningModeCategorySizes(IAbLog log, string headline, System.Collections.Generic.List<CleaningModeResult> fileSizeResults)
        {
            // Nothing is logged when no log is given; the list itself is not checked for null.
            if (log != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(headline);

                // All modes go into a single log entry, each under an "= mode =" subheading with
                // its own categories and total.
                foreach (var cleaningModeResult in fileSizeResults)
                {
                    AppendFileSizeResults(sb, String.Format("= {0} =", cleaningModeResult.CleaningMode), cleaningModeResult);
                }

                log.Info(sb.ToString());
            }
        }

        public static void LogCleaningResults(IAbLog log, CleaningResultValueObject result)
        {
            if (log != null)
            {
                StringBuilder sb = new StringBuilder();
                // Passing true limits the result to categories the user selected.
                AppendCleaningCategorySizes(sb, "Cleaning result", result.CategoryResults, true);
                // N2 gives two decimals with culture-specific grouping, e.g. 1234.5 is logged as
                // "1,234.50" in en-US.
                sb.AppendLine(String.Format("Pending deletes: {0:N2} MB", result.SizeOpenTillRestart));
                log.Info(sb.ToString());
            }
        }

        /// <summary>
        /// Logs the file sizes for a specific cleaning mode in megabytes.
        /// </summary>
        /// <param name="log">The log to write into.</param>
        /// <param name="headline">The first line to be logged.</param>
        /// <param name="fileSizeResults">The result of the file size request belonging to a specific cleaning mode.</param>
        /// <remarks>A method using List&lt;CleaningModeResult&gt; exists separately to handle normal and cached versions.</remarks>
        public static void LogFileSizeResults(IAbLog log, string headline, CleaningModeResult fileSizeResults)
        {
            if (log != null)
            {
                StringBuilder sb = new StringBuilder();
                AppendFileSizeResults(sb, headline, fileSizeResults);
                log.Info(sb.ToString());
            }
        }

        private static void AppendFileSizeResults(StringBuilder sb, string headline, CleaningModeResult fileSizeResults)
        {
            AppendCleaningCategorySizes(sb, headline, fileSizeResults.CleaningCategoryResults);

            // The total uses default number formatting, unlike the N2 used for the category lines
            // above.
            sb.AppendLine(String.Format("Total: {0} MB", fileSizeResults.TotalSizeinMB));
        }

        private static void AppendCleaningCategorySizes(StringBuilder sb, string headline, System.Collections.Generic.List<CleaningCategoryResult> cleaningCategoryResults, bool onlySelected = false)
        {
            sb.AppendLine(headline);

            // With onlySelected false every category is listed; with true only those where
            // IsSelected is set.
            foreach (var categoryItem in cleaningCategoryResults.Where(x => x.IsSelected || onlySelected == false))
            {
                sb.AppendLine(String.Format("* {0}: {1:N2} MB", categoryItem.CleaningCategory, categoryItem.SizeInMB));
            }
        }
    }
}
