using System.Collections.Generic;
using System.IO;
using System.Linq;

using AbSettingsKeeper;

namespace WashAndGo.Api.Results.Blacklist
{
    /// <summary>
    /// Keeps the paths found not deletable, each with the time it was noted, in the cached settings
    /// store; the scan leaves them out.
    /// </summary>
    public class NotDeletableItemsBlacklistManager
    {
        private const string STORE_FILE_NAME = "NotDeletableItems.xml";

        private static readonly object _instanceSyncLock = new object();
        private static NotDeletableItemsBlacklistManager _instance;

        private readonly CachedSettingsKeeper _store;

        private NotDeletableItemsBlacklistManager()
        {
            _store = new CachedSettingsKeeper(new SettingsKeeper(Path.Combine(ResultBlacklistManager.GetStoreFolder(), STORE_FILE_NAME)));
        }

        public static NotDeletableItemsBlacklistManager Instance
        {
            get
            {
                lock (_instanceSyncLock)
                {
                    return _instance ?? (_instance = new NotDeletableItemsBlacklistManager());
                }
            }
        }

        public IEnumerable<string> GetAllPaths()
        {
            return _store.GetAllEntries().Select(entry => entry.Key.ToLowerInvariant()).ToList();
        }
    }
}
