/*
 * Holds an in-memory dictionary of setting entries in category "n" and writes every change through
 * to the SettingsKeeper passed in. The dictionary is filled once from that keeper in the
 * constructor. Both setters build a SettingEntry and hand it to AddOrRefreshEntry, which skips the
 * write-through when the cached entry already matches field by field. Every public method except
 * the constructor takes the same lock, and removal and clearing change the cache before the
 * keeper.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AbSettingsKeeper;
using AbFlexTrans;

namespace WashAndGo.Api.Results.Blacklist
{
    internal class CachedSettingsKeeper
    {
        private const string DEFAULT_CATEGORY = "n";

        #region Variable

        private readonly SettingsKeeper _sk;
        private readonly IDictionary<string, SettingEntry> _cachedList;
        private readonly object _syncLock = new object();
        #endregion

        #region Constructor

        public CachedSettingsKeeper(SettingsKeeper settingsKeeper)
        {
            _sk = settingsKeeper;
            _cachedList = new Dictionary<string, SettingEntry>();
            // Dictionary.Add throws on a repeated key, so construction fails if the keeper returns
            // two entries with the same key.
            foreach (var s in _sk.GetAllEntries(DEFAULT_CATEGORY))
            {
                _cachedList.Add(s.Key, s);
            }
        }
        #endregion

        #region Interface
        public void SetEntry(string key, DateTime time)
        {
            SettingEntry se;


            lock(_syncLock)
            {
                // The value is the tick count as a string, and the DateTime is also kept as the
                // date value; one second after DateTime.MinValue gives "10000000".
                se = new SettingEntry(key, DEFAULT_CATEGORY, time.Ticks.ToString(), time);

                AddOrRefreshEntry(key, se);
            }
        }

        public void SetEntry(string key, bool isBlacklisted)
        {
            SettingEntry se;

            lock (_syncLock)
            {
                // Flags are stored as "1" or "0" with no date, and GetValue reads them back by
                // comparing with "1".
                se = new SettingEntry(key, DEFAULT_CATEGORY, (isBlacklisted ? "1" : "0"), null);

                AddOrRefreshEntry(key, se);
            }
        }

        public SettingEntry GetEntry(string key)
        {
            lock (_syncLock)
            {
                try
                {
                    // The indexer throws KeyNotFoundException for an absent key, and the catch
                    // turns that into a null result.
                    return _cachedList[key];
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public void RemoveEntry(string key)
        {
           
            lock (_syncLock)
            {
                // The keeper is asked to remove a key only when the cache holds it.
                if (!_cachedList.ContainsKey(key)) return; // just in case
                if (_cachedList.Remove(key))
                {
                    _sk.RemoveEntry(key);
                };
            }
        }

        public List<SettingEntry> GetAllEntries()
        {
            List<SettingEntry> ret;
            lock (_syncLock)
            {
                // The values are copied into a new list under the lock, so callers can iterate it
                // without holding the lock.
                ret = _cachedList.Values.ToList();
            }
            return ret;
        }

        public bool GetValue(string key, bool defaultValue)
        {
            lock(_syncLock)
            {
                // Any stored value other than "1", such as a tick string written by the date
                // setter, reads as false; absent keys return defaultValue.
                return _cachedList.ContainsKey(key) ? _cachedList[key].Value.Equals("1") : defaultValue;
            }
        }

        public void ClearAllEntries()
        {
            lock (_syncLock)
            {
                _cachedList.Clear();
                _sk.ClearAllEntries();
            }
        }
        #endregion

        #region Implementation

        private void AddOrRefreshEntry(string key, SettingEntry se)
        {
            if (_cachedList.ContainsKey(key))
            {
                var cse = _cachedList[key];
                // An identical entry returns early, so repeating a set with the same value does
                // not write to the keeper again.
                if (EntriesPropertiesEqual(cse, se))
                {
                    return;
                }
                _cachedList[key] = se;
            }
            else
            {
                _cachedList.Add(key, se);
            }
            _sk.SetEntry(_cachedList[key]);

        }

        private bool EntriesPropertiesEqual(SettingEntry a, SettingEntry b)
        {
            if (a.Value != b.Value) return false;
            if (a.DateValue != b.DateValue) return false;
            if (a.Key != b.Key) return false;
            if (a.Category != b.Category) return false;
            if (a.Id != b.Id) return false;
            return true;
        }
        #endregion
    }
}    
