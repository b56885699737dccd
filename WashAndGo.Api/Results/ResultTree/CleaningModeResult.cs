/*
 * Collects per-category cleaning results for one cleaning mode and maps each mode to its registry
 * scanner set. Callers add files, registry key states or item paths by category. A private lookup
 * creates a missing category on first use, so categories appear in the order they were first
 * touched. CalculateTotalSize has each category recompute its size and then sums only the selected
 * ones, so it should run after all items are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RegCleaner;
using RegCleaner.Enums;
using WashAndGo.Api.Model;

namespace WashAndGo.Api.Results.ResultTree
{
    public class CleaningModeResult
    {
        /// <summary>
        /// Express mode runs no registry scanners.
        /// </summary>
        const RegScannerTypes _defaultExpressScanners = RegScannerTypes.None;

        const RegScannerTypes _defaultIntensiveScanners = RegScannerTypes.SoftwareIssue | RegScannerTypes.ActiveX;

        /// <summary>
        /// Casting -1 to the flags enum sets all bits, so Radical selects every scanner flag,
        /// including any later added to the enum.
        /// </summary>
        const RegScannerTypes _defaultRadicalScanners = (RegScannerTypes)(-1);

        public List<CleaningCategoryResult> CleaningCategoryResults { get; private set; }

        public double TotalSizeinMB { get; set; }

        public Model.Enums.CleaningMode CleaningMode { get; }

        public CleaningModeResult(Model.Enums.CleaningMode cleaningMode)
        {
            CleaningMode = cleaningMode;
            CleaningCategoryResults = new List<CleaningCategoryResult>();
        }

        public static RegScannerTypes GetRegistryScannerTypesForCleaningMode(Model.Enums.CleaningMode cleaningMode)
        {
            switch (cleaningMode)
            {
                case Model.Enums.CleaningMode.Radical:
                    return _defaultRadicalScanners;
                case Model.Enums.CleaningMode.Intensive:
                    return _defaultIntensiveScanners;
                case Model.Enums.CleaningMode.Express:
                    return _defaultExpressScanners;
                default:
                    // Any mode not listed above, including an undefined cast value, throws. The
                    // message is the parameter name, not the value.
                    throw new KeyNotFoundException(nameof(cleaningMode));
            }
        }

        public void AddCategory(CleaningCategory cleaningCategory)
        {
            // Categories are compared with ==, and a repeat is ignored, so each category has at
            // most one result entry.
            if (CleaningCategoryResults.Any(x => x.CleaningCategory == cleaningCategory))
                return;
            CleaningCategoryResults.Add(new CleaningCategoryResult(cleaningCategory, 0, 0));
        }

        public void AddFile(CleaningCategory cleaningCategory, ChuckCore.Model.FileState fileState)
        {
            GetCleaningCategory(cleaningCategory).AddFileState(fileState);
        }

        public void AddRegistryState(CleaningCategory cleaningCategory, ChuckCore.Model.RegistryKeyState state)
        {
            GetCleaningCategory(cleaningCategory).AddRegistryKeyState(state);
        }

        private CleaningCategoryResult GetCleaningCategory(CleaningCategory cleaningCategory)
        {
            // Creates a zero-valued result for an unseen category and then searches again. The
            // second search always finds an entry, so callers never get null.
            if (CleaningCategoryResults.FirstOrDefault(x => x.CleaningCategory == cleaningCategory) == null)
                CleaningCategoryResults.Add(new CleaningCategoryResult(cleaningCategory, 0, 0));
           return CleaningCategoryResults.FirstOrDefault(x => x.CleaningCategory == cleaningCategory);
        }


        public void AddItem(CleaningCategory cleaningCategory, string path)
        {
            GetCleaningCategory(cleaningCategory).AddItem(path);
        }

        public void AddItems(CleaningCategory cleaningCategory, List<string> paths)
        {
            // An empty list returns before the lookup, so it creates no category entry as a side
            // effect.
            if (paths.Count == 0)
                return;
            GetCleaningCategory(cleaningCategory).AddItems(paths);
        }

        public void CalculateTotalSize()
        {
            RoundCleaningCategoryValues();

            // Example: selected categories of 1.5 MB and 2.25 MB plus an unselected 4 MB one give
            // a total of 3.75.
            TotalSizeinMB = CleaningCategoryResults.Sum(x => x.IsSelected ? x.SizeInMB : 0);
        }

        public long GetSelectedItemCount()
        {
            // Counts items only in selected categories. Count() is used, so Items can be any
            // sequence.
            return CleaningCategoryResults.Where(x => x.IsSelected).Sum(x => x.Items.Count());
        }

        private void RoundCleaningCategoryValues()
        {
            foreach (CleaningCategoryResult cleaningCategoryResult in CleaningCategoryResults)
            {
                cleaningCategoryResult.CalculateSize();
            }
        }
    }
}
