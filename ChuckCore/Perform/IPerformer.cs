using System.Collections.Generic;
using ChuckCore.Model.Patterns;

namespace ChuckCore.Perform
{
    public interface IPerformer
    {
        NotificationMediator NotificationMediator { get; }

        List<CCategoryPattern> Patterns { get; }

        /// <summary>
        /// Walk the folders without an SQLite index (quick search).
        /// </summary>
        bool DoNotUseSqliteDatabase { get; set; }

        /// <summary>
        /// Keep the SQLite index in memory instead of a file.
        /// </summary>
        bool UseMemoryDatabaseWhenScanningDrives { get; set; }

        void Execute(object syncLock, IDictionary<long, bool> blacklistedIds, bool isGermanLanguage);

        void Abort();
    }
}
