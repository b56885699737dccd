using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using AbLog.Commons.Interfaces;
using AbSettingsKeeper;
using ChuckCore.Model;
using ChuckCore.Model.Patterns;

namespace WashAndGo.Api.Results.Blacklist
{
    public delegate void BlackListedIdsChangedEventHandler(object source, long id, bool isBlacklisted);

    /// <summary>
    /// Keeps which patterns the user excluded from cleaning, by pattern id, in the cached settings
    /// store. Ids without an entry are not blacklisted.
    /// </summary>
    public class ResultBlacklistManager
    {
        private const string STORE_FILE_NAME = "ResultBlacklist.xml";

        private static readonly object _instanceSyncLock = new object();
        private static ResultBlacklistManager _instance;

        private readonly CachedSettingsKeeper _store;
        private IAbLog _log;

        private ResultBlacklistManager(IAbLog log)
        {
            _log = log;
            _store = new CachedSettingsKeeper(new SettingsKeeper(Path.Combine(GetStoreFolder(), STORE_FILE_NAME)));
        }

        public event BlackListedIdsChangedEventHandler BlackListedIdsChanged;

        /// <summary>
        /// The first call fixes the instance; a later non-null log replaces the log for every user,
        /// while null keeps the current one.
        /// </summary>
        public static ResultBlacklistManager Instance(IAbLog log = null)
        {
            lock (_instanceSyncLock)
            {
                if (_instance == null)
                {
                    _instance = new ResultBlacklistManager(log);
                }
                else if (log != null)
                {
                    _instance._log = log;
                }

                return _instance;
            }
        }

        internal static string GetStoreFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obrotia", "WashAndGo");
        }

        public bool IsPatternIdBlacklisted(long id, bool defaultValue)
        {
            // The key is the id in decimal text; defaultValue applies only when no entry exists.
            return _store.GetValue(id.ToString(), defaultValue);
        }

        /// <summary>
        /// Root and group nodes of the result tree have no pattern: they are never blacklisted.
        /// </summary>
        public bool IsPatternBlacklisted(CCategoryPattern pattern)
        {
            return pattern != null && IsPatternIdBlacklisted(pattern.Id, false);
        }

        public bool IsStateBlacklisted(AbstractState state)
        {
            // Builds a fresh id map from the store on every call.
            return state.IsBlacklisted(GetBlacklistedPatternIds());
        }

        public void SetPatternBlacklisted(CCategoryPattern pattern, bool isBlacklisted)
        {
            SetPatternIdBlacklisted(pattern.Id, isBlacklisted);
        }

        public void SetStateIsBlacklisted(AbstractState state, bool isBlacklisted)
        {
            SetPatternIdBlacklisted(state.Pattern.Id, isBlacklisted);
        }

        public IDictionary<long, bool> GetBlacklistedPatternIds()
        {
            var result = new Dictionary<long, bool>();
            foreach (var entry in _store.GetAllEntries())
            {
                if (long.TryParse(entry.Key, out var id))
                {
                    // Only the stored text "1" counts as blacklisted; keys that are not numbers
                    // are skipped.
                    result[id] = entry.Value == "1";
                }
            }

            return result;
        }

        public void ResetAllValues()
        {
            // Ids are collected before clearing so listeners can be told which ones were lifted;
            // entries stored as false raise no event.
            var blacklistedIds = GetBlacklistedPatternIds().Where(element => element.Value).Select(element => element.Key).ToList();
            _store.ClearAllEntries();
            _log?.Info($"Blacklist reset ({blacklistedIds.Count} entries were blacklisted)");

            foreach (var id in blacklistedIds)
            {
                BlackListedIdsChanged?.Invoke(this, id, false);
            }
        }

        public static string GetBlacklistLogInfo(IDictionary<long, bool> blacklistedIds)
        {
            if (blacklistedIds == null)
            {
                return "none";
            }

            // For example, 3 true entries among 10 gives "3 of 10 ids blacklisted".
            return $"{blacklistedIds.Count(element => element.Value)} of {blacklistedIds.Count} ids blacklisted";
        }

        private void SetPatternIdBlacklisted(long id, bool isBlacklisted)
        {
            // No change means no write, log or event; an id without an entry counts as false, so
            // clearing it stores nothing.
            if (IsPatternIdBlacklisted(id, false) == isBlacklisted)
            {
                return;
            }

            _store.SetEntry(id.ToString(), isBlacklisted);
            _log?.Debug($"Pattern {id} blacklisted: {isBlacklisted}");
            BlackListedIdsChanged?.Invoke(this, id, isBlacklisted);
        }
    }
}
