/*
 * Gathers the inputs of one cleaning run: the cleaning-mode result, bad registry keys from
 * patterns and from a scanner, the active scanner types, blacklist data and keys to ignore.
 * CleaningInput takes everything through its constructor and exposes only getters afterwards.
 * RadicalOptionsValueObject is a separate set of public switches, each false until set.
 */
using System.Collections.Generic;
using RegCleaner;
using RegCleaner.Enums;
using WashAndGo.Api.Results.ResultTree;

namespace WashAndGo.Api.Model
{
    public class RadicalOptionsValueObject
    {
        public bool BrowserPasswordsAndForms = false;

        public bool OfficeMetadata = false;

        public bool DownloadFolder = false;

        public bool RecycleBin = false;
    }

    public class CleaningInput
    {
        public CleaningModeResult CleaningModeResult { get; }

        public long TracesToBeDeletedCount { get; }

        public IEnumerable<BadRegistryKey> BadKeysFromPatterns { get; }

        public IEnumerable<BadRegistryKey> BadKeysFromScanner { get; }

        public IDictionary<long, bool> BlacklistedIds { get; }

        public IEnumerable<long> TemporaryBlacklistedIds { get; }

        public IEnumerable<string> IgnoreKeyList { get; }

        public RegScannerTypes ActiveScannerTypes { get; }

        public CleaningInput(CleaningModeResult cleaningModeResult,
                             IEnumerable<BadRegistryKey> badKeysFromPatterns,
                             IEnumerable<BadRegistryKey> badKeysFromScanner,
                             RegScannerTypes activeRegScannerTypes,
                             IDictionary<long, bool> blacklistedIds,
                             IEnumerable<long> temporaryBlacklistedIds,
                             IEnumerable<string> ignoreKeyList)
        {
            CleaningModeResult = cleaningModeResult;
            // Runs after CleaningModeResult is assigned because it reads that property; a null
            // result throws here. The count is stored once, so later selection changes in the
            // result are not reflected.
            TracesToBeDeletedCount = CleaningModeResult.GetSelectedItemCount();
            BadKeysFromPatterns = badKeysFromPatterns;
            BadKeysFromScanner = badKeysFromScanner;
            ActiveScannerTypes = activeRegScannerTypes;
            BlacklistedIds = blacklistedIds;
            TemporaryBlacklistedIds = temporaryBlacklistedIds;
            IgnoreKeyList = ignoreKeyList;
        }
    }
}
