using System;
using System.Collections.Generic;
using System.Linq;
using AbLog.Commons.Interfaces;
using WashAndGo.Api.Results.Blacklist;

namespace WashAndGo.Api.Results.ResultTree
{
    /// <summary>
    /// Looks up browser and e-mail program entries in the cleaning results, always skipping nodes
    /// the user set to be ignored.
    /// </summary>
    public class ApplicationIdHelper
    {
        /// <summary>
        /// Entries of the popular applications named as caches, temporary files or logs.
        /// </summary>
        public static HashSet<long> KnownCacheRelatedIds { get; } = GetPopularApplicationIds("Cache");

        public static HashSet<long> KnownTempRelatedIds { get; } = GetPopularApplicationIds("Temp");

        public static HashSet<long> KnownLogRelatedIds { get; } = GetPopularApplicationIds("Log");

        private static HashSet<long> GetPopularApplicationIds(string nameContains) =>
            new HashSet<long>(Enum.GetNames(typeof(PopularApplications))
                .Where(name => name.Contains(nameContains))
                .Select(name => (long)(PopularApplications)Enum.Parse(typeof(PopularApplications), name)));

        public static List<long> ChromeIds => new List<long> { 634249845864699555, 634249845865019574, 634249845866019631, 634249845865319591, 634249845749682977, 634249845749582971, 634249845749382960, 634249845749482965, 634249845749782983, 634255087598004569, 634266386043348527 };

        public static List<long> InternetExplorerIds => new List<long> { 634256946344786678, 634256932198037530, 634308782128499830, 634256932891337185, 634256948958786190, 634256937763345848, 634330213872374807, 634256933130460862, 634249845734842128, 634310473115455546, 634257706288134506, 634281035546843528, 634308785798929766, 634309490063295147, 634309595968942604, 634310463379388675, 634310463940810787, 634310464457130318, 634310503676573542, 634310476980646622, 634312012091869148 };

        public static List<long> FirefoxIds => new List<long> { 634249845746682805, 634249845940053866, 634256760805184420, 634249845746582800, 634256789115413672, 634249845746782811, 634256795788775367, 634249845940053866, 634249845746382788, 634256789115413672 };

        public static List<long> OperaIds => new List<long> { 634249845747182834, 634257788758531543, 634249845746982822, 634249845949564409, 634312037514403234, 634333608167501399 };

        /// <summary>
        /// Changes the list passed in and returns that same list. It walks backwards so RemoveAt
        /// does not shift entries that are still to be checked.
        /// </summary>
        public static List<long> FilterIgnoredByCleaner(List<long> ids, IAbLog log)
        {
            for (int i = ids.Count - 1; i >= 0; i--)
            {
                if (ResultBlacklistManager.Instance(log).IsPatternIdBlacklisted(ids[i], false))
                {
                    ids.RemoveAt(i);
                }
            }
            return ids;
        }

        public static List<long> SafariIds => new List<long> { 634249845748582914, 634249845747382845, 634249845747682863, 634249845749082943, 634312030675532073 };

        public static List<long> EdgeIds => new List<long> { 635939009431703833, 635939009432250633, 635939009432470369, 635939010568018595 };

        public static IEnumerable<IResultTreeNode> GetChrome(IAbLog log) => Get("chrome", log);

        public static IEnumerable<IResultTreeNode> GetInternetExplorer(IAbLog log) => Get("internet explorer", log);

        public static IEnumerable<IResultTreeNode> GetFirefox(IAbLog log) => Get("firefox", log);

        public static IEnumerable<IResultTreeNode> GetOpera(IAbLog log) => Get("opera", log);

        public static IEnumerable<IResultTreeNode> GetSafari(IAbLog log) => Get("safari", log);

        public static IEnumerable<IResultTreeNode> GetEdge(IAbLog log) => Get("microsoftedge", log);

        public static IEnumerable<IResultTreeNode> GetOutlook(IAbLog log) => Get(OutlookIds(), log);

        public static IEnumerable<IResultTreeNode> GetThunderbird(IAbLog log) => Get(InternetThunderbirdIds(), log);

        public static IEnumerable<IResultTreeNode> GetSilverlightCookies(IAbLog log) => Get("silverlight cookies", log);

        /// <summary>
        /// The match ignores case and looks for a substring, so any entry whose name contains the
        /// text is returned. Only the children of the first software node are searched; First
        /// throws if there are none.
        /// </summary>
        public static IEnumerable<IResultTreeNode> Get(string contains, IAbLog log)
        {
            return Search.GetAllSoftwares("WashAndGo", log).ChildNodes.First().ChildNodes.Where(childNode => childNode.Name.ToUpper().Contains(contains.ToUpper()) && !childNode.IgnoredByCleaner);
        }

        /// <summary>
        /// Same search as the name-based overload, but an entry matches only if its Id is in the
        /// given list.
        /// </summary>
        public static IEnumerable<IResultTreeNode> Get(List<long> ids, IAbLog log)
        {
            return Search.GetAllSoftwares("WashAndGo", log).ChildNodes.First().ChildNodes.Where(childNode => !childNode.IgnoredByCleaner && contains(ids, childNode.Id));
        }

        /// <summary>
        /// Scans the whole list even after a match; the result is the same as List.Contains.
        /// </summary>
        private static bool contains(List<long> items, long toMatch)
        {
            bool inList = false;
            foreach (long item in items)
            {
                if (item == toMatch)
                {
                    inList = true;
                }
            }
            return inList;
        }

        public static List<long> OutlookIds() => new List<long> { 634363078607486336, 634244857924783079, 634383762309617317 };

        public static List<long> InternetThunderbirdIds() => new List<long> { 634363078405244768, 634363079210590831 };

        public static List<long> WinMailIds() => new List<long> { 634363072548889804, 634363079371900058 };

        public static List<long> OutlookExpressIds() => new List<long> { 634363078823568695, 634363079575101680 };

        /// <summary>
        /// Returns 0 when the key is missing, 1 when the entry's IgnoredByCleaner equals value, and
        /// 2 otherwise.
        /// </summary>
        private static int getKeyIfAvailable(Dictionary<long, IResultTreeNode> apps, long key, bool value)
        {
            if (apps.ContainsKey(key))
            {
                if (apps[key].IgnoredByCleaner == value)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Reports true as soon as one of the listed Thunderbird or Outlook entries exists and is
        /// not ignored. Missing entries count as off, so an empty result tree gives false.
        /// </summary>
        public static bool GetCleaningEmailsEnabled(IAbLog log)
        {
            Dictionary<long, IResultTreeNode> apps = Search.GetAllApplicationsInDictionary(Search.GetAllSoftwares("WashAndGo", log));

            // Passing false means a return of 1 stands for an entry that is present and not
            // ignored.
            if (getKeyIfAvailable(apps, 634363078405244768, false) == 1)
            {
                return true;
            }
            if (getKeyIfAvailable(apps, 634363079210590831, false) == 1)
            {
                return true;
            }
            if (getKeyIfAvailable(apps, 634363078607486336, false) == 1)
            {
                return true;
            }
            if (getKeyIfAvailable(apps, 634244857924783079, false) == 1)
            {
                return true;
            }
            if (getKeyIfAvailable(apps, 634383762309617317, false) == 1)
            {
                return true;
            }
            return false;
        }
    }
}
