// Stand-in for the maker's RegCleaner library: the program's registry scan, run by this project's AbScanner (AbRegistryScanner), and the restore of a registry backup.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AbLog.Commons.Interfaces;
using AbRegistryScanner;
using AbRegistryWrapper.Backup;
using Microsoft.Win32;
using RegCleaner.Enums;

namespace RegCleaner
{
    public class RegScanner
    {
        public const string BlacklistFileName = "RegistryBlacklist.txt";

        private readonly IAbLog _log;
        private readonly string _blacklistFile;

        /// <summary>
        /// The ignore list of AbScanner is kept in the folder given; without a folder it lives in
        /// memory only.
        /// </summary>
        public RegScanner(IAbLog log, string dataFolder)
        {
            _log = log;
            _blacklistFile = string.IsNullOrEmpty(dataFolder) ? "" : Path.Combine(dataFolder, BlacklistFileName);
        }

        /// <summary>
        /// The keys of the last finished scan, by the type of their scanner.
        /// </summary>
        public Dictionary<RegScannerTypes, HashSet<BadRegistryKey>> FoundBadKeys { get; private set; } = new Dictionary<RegScannerTypes, HashSet<BadRegistryKey>>();

        public long BadRegistryKeysCount => FoundBadKeys.Values.Sum(keys => keys.Count);

        /// <summary>
        /// The same keys as one list per scanner type.
        /// </summary>
        public IEnumerable<(RegScannerTypes Type, HashSet<BadRegistryKey> BadKeys)> Scans =>
            FoundBadKeys.Select(pair => (pair.Key, pair.Value));

        /// <summary>
        /// Full paths (a BadRegistryKey's UIPath) that the next scans pass over, in every registry
        /// view, besides the entries of AbScanner's blacklist file.
        /// </summary>
        public List<string> IgnoreKeyList { get; } = new List<string>();

        /// <summary>
        /// The scan is done when this returns; the task handed back is finished. A scanner that
        /// cannot start is logged and leaves no findings.
        /// </summary>
        public Task ScanAllAsync(RegScannerTypes types, CancellationToken token)
        {
            var scanner = new AbScanner();
            try
            {
                scanner.Init(_blacklistFile);
            }
            catch (Exception ex)
            {
                _log?.Error("Registry scanner could not start", ex);
                FoundBadKeys = new Dictionary<RegScannerTypes, HashSet<BadRegistryKey>>();
                return Task.CompletedTask;
            }

            foreach (var path in IgnoreKeyList)
            {
                foreach (RegistryView view in Enum.GetValues(typeof(RegistryView)))
                {
                    scanner.AddEntryToBlackList(path, view);
                }
            }

            scanner.OnScannerProgress += e =>
            {
                if (e.Exception != null)
                {
                    _log?.Error("Registry scanner failed", e.Exception);
                }

                // The scanners still to come are skipped.
                if (token.IsCancellationRequested)
                {
                    foreach (var instance in scanner.Scanners)
                    {
                        instance.ShouldExecute = false;
                    }
                }
            };
            scanner.ScanRegistry();
            token.ThrowIfCancellationRequested();

            var found = new Dictionary<RegScannerTypes, HashSet<BadRegistryKey>>();
            foreach (var item in scanner.ResultItems)
            {
                var type = GetRegScannerType(item.ScanType);
                var badKey = GetBadRegistryKey(item, type);
                // AbScanner's ignore list matches a value by its ValueName only.
                if (!types.HasFlag(type) || IgnoreKeyList.Contains(badKey.UIPath))
                {
                    continue;
                }

                if (!found.TryGetValue(type, out var keys))
                {
                    found[type] = keys = new HashSet<BadRegistryKey>();
                }

                keys.Add(badKey);
            }

            FoundBadKeys = found;
            _log?.Info($"Registry scan found {BadRegistryKeysCount} keys");
            return Task.CompletedTask;
        }

        /// <summary>
        /// A CleanValue finding names its value in ValueName, or else in Value (neither: the default
        /// value); only a CleanKey finding stands for the whole key.
        /// </summary>
        public static BadRegistryKey GetBadRegistryKey(AbScanResultItem item, RegScannerTypes type)
        {
            var hiveName = RegistryKey.OpenBaseKey(item.RegistryHive, RegistryView.Default).Name;
            var valueName = item.CleanAction == AbCleanActionEnum.CleanKey ? null : !string.IsNullOrEmpty(item.ValueName) ? item.ValueName
                : string.IsNullOrEmpty(item.Value) ? "Default" : item.Value;
            return new BadRegistryKey(Problem.ValueMatch, hiveName, item.Key, valueName, type, item);
        }

        /// <summary>
        /// ActiveX: COM classes; SoftwareIssue: entries that name missing programs and files;
        /// RegistryLeftovers: usage traces and hidden keys.
        /// </summary>
        public static RegScannerTypes GetRegScannerType(AbScanTypeEnum scanType)
        {
            switch (scanType)
            {
                case AbScanTypeEnum.Classes:
                    return RegScannerTypes.ActiveX;
                case AbScanTypeEnum.HiddenKey:
                case AbScanTypeEnum.HistoryStart:
                case AbScanTypeEnum.Mru:
                    return RegScannerTypes.RegistryLeftovers;
                default:
                    return RegScannerTypes.SoftwareIssue;
            }
        }

        /// <summary>
        /// Writes the keys and values of a registry backup (.wgreg) back into the registry.
        /// </summary>
        public static void Restore(string backupFile, IAbLog log)
        {
            AbRegistryBackup.Restore(backupFile);
            log?.Info("Registry restored from " + backupFile);
        }
    }
}
