using System.Collections.Generic;

namespace WashAndGo.Api.Results.ResultTree
{
    /// <summary>
    /// Helper class to save size in bytes and dict with filesize consumption by categorie
    /// </summary>
    public class FileSizeResults
    {
        //the container for the Filetypes
        public Dictionary<Filecategories, double> fileCats = new Dictionary<Filecategories, double>();
        //total bytes of files
        public long allBytes;

    }
    /// <summary>
    /// Contains all available Categories we can use, implemented here because the Application good to access
    /// the cache-file by Categorie
    /// </summary>
    public enum Filecategories { 

        temp,
        downloads,
        recycle,
        logs,
        other,
        registry,
        cache,
        none,
        winUpdate,
        // The names the program's result views read the same categories under.
        logfiles = logs,
        misc = cache,
        uncritical = other,
        winupdates = winUpdate
    }

    public static class FilecategoriesExtensions
    {
        /// <summary>
        /// The file category a cleaning category's freed space counts under: caches (browser,
        /// DirectX, thumbnails) under misc, the rest that is not temporary, downloads, recycle
        /// bin, logs, Windows updates or registry under uncritical.
        /// </summary>
        public static Filecategories ToFilecategory(this CleaningCategory category)
        {
            switch (category)
            {
                case CleaningCategory.Temp:
                    return Filecategories.temp;
                case CleaningCategory.Downloads:
                    return Filecategories.downloads;
                case CleaningCategory.Recycle:
                    return Filecategories.recycle;
                case CleaningCategory.Logs:
                    return Filecategories.logfiles;
                case CleaningCategory.Cache:
                case CleaningCategory.BrowserData:
                case CleaningCategory.DirectX:
                case CleaningCategory.Thumbnails:
                    return Filecategories.misc;
                case CleaningCategory.WinUpdate:
                    return Filecategories.winupdates;
                case CleaningCategory.Registry:
                case CleaningCategory.RepairRegistry:
                    return Filecategories.registry;
                case CleaningCategory.None:
                    return Filecategories.none;
                default:
                    return Filecategories.uncritical;
            }
        }
    }
}
