using WashAndGo.Api.Model;
using WashAndGo.Api.Results.Blacklist;
using WashAndGo.Api.Results.ResultTree;

namespace WashAndGo.Api.Helper
{
    /// <summary>
    /// Reads the radical-only cleaning targets from the blacklist: an option is on while its
    /// patterns are not blacklisted.
    /// </summary>
    public static class RadicalOptionsHelper
    {
        /// <summary>
        /// Reads the blacklist anew on each call.
        /// </summary>
        public static RadicalOptionsValueObject GetOptionsFromBlacklistManager()
        {
            var blacklistManager = ResultBlacklistManager.Instance();
            // The PopularApplications value itself is the pattern id checked, so renumbering that
            // enum changes which blacklist entry is read.
            bool IsCleaned(PopularApplications application) => !blacklistManager.IsPatternIdBlacklisted((long)application, false);

            // An option covering several patterns reads as on when any one of them is not
            // blacklisted; only blacklisting all of them turns it off.
            return new RadicalOptionsValueObject
            {
                BrowserPasswordsAndForms = IsCleaned(PopularApplications.BrowserGoogleChromeSavedPasswords) ||
                                           IsCleaned(PopularApplications.BrowserFirefoxSavedPasswords) ||
                                           IsCleaned(PopularApplications.BrowserInternetExplorerPasswords) ||
                                           IsCleaned(PopularApplications.BrowserEdgeSavedPasswords) ||
                                           IsCleaned(PopularApplications.BrowserGoogleChromeSavedFormInformation) ||
                                           IsCleaned(PopularApplications.BrowserFirefoxSavedFormInformation) ||
                                           IsCleaned(PopularApplications.BrowserInternetExplorerFormData) ||
                                           IsCleaned(PopularApplications.BrowserEdgeSavedFormInformation),
                OfficeMetadata = IsCleaned(PopularApplications.AllOfficeDocumentsMetadata),
                DownloadFolder = IsCleaned(PopularApplications.DownloadFolder),
                RecycleBin = IsCleaned(PopularApplications.RecycleBin) || IsCleaned(PopularApplications.RecycleBin2)
            };
        }
    }
}
