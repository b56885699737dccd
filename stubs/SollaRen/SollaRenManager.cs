// Stand-in for the maker's SollaRen library (not in this tree): finds the local folders of the cloud providers that exist.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbLog.Commons.Interfaces;
using SollaRen.Models.Enums;

namespace SollaRen
{
    public class SollaRenManager
    {
        private readonly IAbLog _log;

        public SollaRenManager(IAbLog log)
        {
            _log = log;
        }

        public bool IsInstalled(CloudProvider cloudProvider)
        {
            return GetPaths(cloudProvider).Values.Any(paths => paths.Count > 0);
        }

        /// <summary>
        /// The synchronised folders of a provider that exist, by account type.
        /// </summary>
        public Dictionary<CloudType, List<string>> GetPaths(CloudProvider cloudProvider)
        {
            var result = new Dictionary<CloudType, List<string>>
            {
                { CloudType.Business, new List<string>() },
                { CloudType.Personal, new List<string>() }
            };

            foreach (var candidate in GetCandidates(cloudProvider).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                try
                {
                    if (!Directory.Exists(candidate))
                    {
                        continue;
                    }

                    var name = Path.GetFileName(candidate.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                    var isBusiness = name.IndexOf("Business", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                     name.IndexOf(" - ", StringComparison.Ordinal) >= 0;
                    result[isBusiness ? CloudType.Business : CloudType.Personal].Add(candidate);
                }
                catch (Exception ex)
                {
                    _log?.Warn($"Cloud folder {candidate} could not be checked", ex);
                }
            }

            return result;
        }

        private static IEnumerable<string> GetCandidates(CloudProvider cloudProvider)
        {
            var profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            if (string.IsNullOrEmpty(profile))
            {
                yield break;
            }

            switch (cloudProvider)
            {
                case CloudProvider.OneDrive:
                    foreach (var variable in new[] { "OneDrive", "OneDriveConsumer", "OneDriveCommercial" })
                    {
                        var value = Environment.GetEnvironmentVariable(variable);
                        if (!string.IsNullOrEmpty(value))
                        {
                            yield return value;
                        }
                    }

                    foreach (var folder in StartingWith(profile, "OneDrive"))
                    {
                        yield return folder;
                    }
                    break;
                case CloudProvider.DropBox:
                    foreach (var folder in StartingWith(profile, "Dropbox"))
                    {
                        yield return folder;
                    }
                    break;
                case CloudProvider.OwnCloud:
                    foreach (var folder in StartingWith(profile, "ownCloud"))
                    {
                        yield return folder;
                    }
                    break;
                case CloudProvider.NextCloud:
                    foreach (var folder in StartingWith(profile, "Nextcloud"))
                    {
                        yield return folder;
                    }
                    break;
                case CloudProvider.GoogleDrive:
                    yield return Path.Combine(profile, "Google Drive");
                    yield return Path.Combine(profile, "My Drive");
                    break;
                case CloudProvider.ICloud:
                    yield return Path.Combine(profile, "iCloudDrive");
                    yield return Path.Combine(profile, "iCloud Drive");
                    yield return Path.Combine(profile, "Pictures", "iCloud Photos");
                    break;
                case CloudProvider.CreativeCloud:
                    foreach (var folder in StartingWith(profile, "Creative Cloud Files"))
                    {
                        yield return folder;
                    }
                    break;
            }
        }

        private static IEnumerable<string> StartingWith(string folder, string prefix)
        {
            try
            {
                return Directory.GetDirectories(folder, prefix + "*");
            }
            catch (Exception)
            {
                return Enumerable.Empty<string>();
            }
        }
    }
}
