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
        winUpdate
    }
}
