/*
 * Collects the outcome of one cleaning category. It gathers distinct lowercased item names, adds
 * up byte sizes from file states, and turns that total into megabytes and an item count only when
 * CalculateSize runs, so items should be added before it is called. Whether the category starts
 * selected, and whether it reports a data size, comes from its category. JSON output carries only
 * the category, size, count and data-size flag.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using WashAndGo.Api.Results.ResultTree;

namespace WashAndGo.Api.Model
{
    public class CleaningCategoryResult
    {
        /// <summary>
        /// Default selection for Downloads, Recycle, OfficeMeta, RepairRegistry and BrowserData;
        /// IsInitialState compares against the same value through GetSelectedState.
        /// </summary>
        private static readonly bool _radicalSelectedState = false;

        [JsonIgnore]
        public bool IsInitialState => IsSelected == GetSelectedState();

        [JsonIgnore]
        public HashSet<string> Items { get; private set; } = new HashSet<string>();

        [JsonIgnore]
        public List<ChuckCore.Model.RegistryKeyState> RegistryKeyStates { get; private set; } = new List<ChuckCore.Model.RegistryKeyState>();

        [JsonIgnore]
        public bool IsSelected { get; set; } = true;

        /// <summary>
        /// Grows only through AddFileState; paths and registry keys add names but no bytes.
        /// </summary>
        [JsonIgnore]
        private long _bytes;

        [JsonInclude]
        public CleaningCategory CleaningCategory { get; private set; }

        [JsonInclude]
        public double SizeInMB { get; set; }

        [JsonInclude]
        public int ItemsDeleted { get; set; }

        [JsonInclude]
        public bool IsDataSize { get; set; }

        public CleaningCategoryResult() { }

        public CleaningCategoryResult(CleaningCategory cleaningCategory, double value = 0, int itemsDeleted = 0)
        {
            CleaningCategory = cleaningCategory;
            IsDataSize = IsDataSizeAvailable(CleaningCategory);
            SizeInMB = value;
            ItemsDeleted = itemsDeleted;
            IsSelected = GetSelectedState();
        }

        public bool AddFileState(ChuckCore.Model.FileState fileState)
        {
            // Size is added only when the name is new, so a repeated file does not inflate the
            // byte total.
            var validNewItem = Items.Add(fileState.FileName.ToLowerInvariant());
            if (validNewItem)
                _bytes += fileState.Size;

            return validNewItem;
        }

        public bool AddItem(string path)
        {
            return Items.Add(path.ToLowerInvariant());
        }

        public bool AddRegistryKeyState(ChuckCore.Model.RegistryKeyState state)
        {
            // The state list takes every call, duplicates included, while Items keeps one entry
            // per lowercased key.
            RegistryKeyStates.Add(state);
            return Items.Add(state.Key.ToString().ToLowerInvariant());
        }

        public void AddItems(List<string> paths)
        {
            foreach (var path in paths)
                Items.Add(path.ToLowerInvariant());
        }

        /// <summary>
        /// The size is kept in MB with two decimals, so 3,500,000 bytes gives 3.34.
        /// ItemsDeleted is set to the number of distinct items, not to the number of calls made.
        /// </summary>
        public void CalculateSize()
        {
            //mb = bytes/1024/1024
            var mb = ((double)_bytes / (1024 * 1024));
            // Counts every distinct entry, whether it came from a file, a path or a registry key.
            ItemsDeleted = Items.Count;
            SizeInMB = Math.Round(mb, 2);
        }

        public void ResetSelectedState()
        {
            IsSelected = GetSelectedState();
        }

        private bool GetSelectedState()
        {
            switch (CleaningCategory)
            {
                case CleaningCategory.Temp:
                case CleaningCategory.Logs:
                case CleaningCategory.Other:
                case CleaningCategory.Registry:
                case CleaningCategory.Cache:
                case CleaningCategory.WinUpdate:
                    return true;

                case CleaningCategory.Downloads:
                case CleaningCategory.Recycle:
                case CleaningCategory.OfficeMeta:
                case CleaningCategory.RepairRegistry:
                case CleaningCategory.BrowserData:
                    // These categories start deselected because the shared flag is false.
                    return _radicalSelectedState;

                case CleaningCategory.None:
                default:
                    break;
            }

            // None and any unlisted category start unselected.
            return false;
        }

        private static bool IsDataSizeAvailable(CleaningCategory cleaningCategory)
        {
            switch (cleaningCategory)
            {
                case CleaningCategory.Registry:
                case CleaningCategory.RepairRegistry:
                case CleaningCategory.Other:
                case CleaningCategory.Logs:
                    // These categories report no byte size, so IsDataSize is false for them.
                    return false;

                default:
                    return true;
            }
        }
    }
}
