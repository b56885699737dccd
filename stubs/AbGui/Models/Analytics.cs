// Stand-in for the maker's AbGui library (not in this tree): usage counts kept in the AbSettings store until they are sent.
using System.Collections.Generic;
using System.Linq;
using AbSettings;

namespace AbGui.Models
{
    public static class Analytics
    {
        private const string Prefix = "Analytics.";
        private const string KeysKey = "Analytics.Keys";
        private static readonly HashSet<string> CountedThisRun = new HashSet<string>();

        /// <summary>
        /// Adds value to the key's count, at most once per run of the program.
        /// </summary>
        public static void IncrementOnce(string key, int value)
        {
            lock (CountedThisRun)
            {
                if (!CountedThisRun.Add(key))
                    return;
                G.Store.Set(Prefix + key, G.Store.Get(Prefix + key, 0) + value);
                var keys = Keys();
                if (!keys.Contains(key))
                    G.Store.Set(KeysKey, string.Join(";", keys.Concat(new[] { key })));
            }
        }

        /// <summary>
        /// The counts were delivered, so they start again from zero.
        /// </summary>
        public static void AnalyticsSentSucessfully()
        {
            lock (CountedThisRun)
            {
                foreach (var key in Keys())
                    G.Store.Set(Prefix + key, 0);
            }
        }

        private static List<string> Keys()
        {
            return G.Store.Get(KeysKey, "").Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
