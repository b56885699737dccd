/*
 * Finds a display name and a profile picture file for the current Windows user by trying several
 * sources in a fixed order. User names come from GetUserName, which queries one identity source
 * and caches its result in a static dictionary keyed by that source, so later calls reuse the
 * first answer. The picture lookup resolves the chosen name to a SID and reads the registry,
 * falling back to a shell32 tile call. A shared StringBuilder collects a diagnostic trace that
 * GetProfileImagePath writes to the debug log. Failures are logged or traced and become null
 * results rather than exceptions.
 */
using AbCommons.Helper;
using AbLog.Commons.Interfaces;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using WashAndGo.Model.Enums;

namespace WashAndGo.Helper
{
    public static class ProfileHelper
    {
        /// <summary>
        /// Imported by ordinal from shell32; with PreserveSig false, a failing HRESULT is thrown as
        /// an exception, which the callers' try blocks catch.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "#810", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHGetUserPicturePathEx(string name, GetUserPictureFlags flags, string desiredSrcExt, StringBuilder path, int pathLength, StringBuilder srcPath, int srcLength);

        [DllImport("shell32.dll", EntryPoint = "#261", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void GetUserTilePath(string username, uint whatever, StringBuilder picpath, int maxLength);

        public static string GetProfileUserName(IAbLog log)
        {
            var name = string.Empty;

            // All three are read up front; because each source is cached, the lookups cost only
            // once per process.
            var onlineId = GetUserName(log, UserNameSource.UserHelperLoggedInUsername, false);
            var localId = GetUserName(log, UserNameSource.UserHelperUserName, false);
            var onlineName = GetUserName(log, UserNameSource.DSUserPrincipalDisplayName, false);

            if (!string.IsNullOrWhiteSpace(onlineName))
            {
                name = onlineName;
            }
            else if (!string.IsNullOrWhiteSpace(onlineId))
            {
                name = onlineId;
            }
            else
            {
                name = localId;
            }

            return StripDomain(name);
        }

        // source https://stackoverflow.com/questions/11491726/get-current-users-picture
        public static string GetProfileImagePath(IAbLog log)
        {
            var sb = new StringBuilder();
            // The name source is picked once and reused for both path lookups, so both try the
            // same account.
            var userNameSource = GetNonEmptyUserNameSource(log);

            // The registry lookup is tried first, and the tile call runs only when it yields null;
            // GetProfilePathForPathSource returns null for any path whose file does not exist.
            var filepath = GetProfilePathForPathSource(log, sb, userNameSource, PathSource.Registry) ??
                  GetProfilePathForPathSource(log, sb, userNameSource, PathSource.GetUserTile);

            log?.Debug("--------- GetProfileInfo ---------");
            log?.Debug(sb.ToString());
            log?.Debug("---------------------");

            return filepath;
        }

        private static string StripDomain(string userNameWithDomain)
        {
            if (userNameWithDomain == null)
            {
                return null;
            }

            var separatorIndex = userNameWithDomain.IndexOf('\\');
            if (separatorIndex >= 0)
            {
                userNameWithDomain = userNameWithDomain.Substring(separatorIndex + 1);
            }

            return userNameWithDomain;
        }

        private static string GetMicrosoftAccount(StringBuilder sb, SecurityIdentifier sid)
        {
            if (sid == null)
            {
                sb.AppendLine("GetMicrosoftAccount: SID == null");
                return null;
            }

            // The registry view matches the operating system's bitness, so a 32-bit process still
            // reads the 64-bit view on a 64-bit system.
            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
            {
                var keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\Credential Providers\{D6886603-9D2F-4EB2-B667-1971041FA96B}\" + sid.Value + @"\UserNames";
                using (var subKey = localMachine.OpenSubKey(keyPath))
                {
                    if (subKey == null)
                    {
                        sb.AppendLine("GetMicrosoftAccount: subKey == null");
                        return null;
                    }

                    // The first subkey name under UserNames for that SID is taken as the account,
                    // or null when there is none; a subkey name is used here, not a value.
                    var valueName = subKey.GetSubKeyNames().FirstOrDefault();

                    sb.AppendLine("GetMicrosoftAccount: SubKeyName = " + valueName);

                    return valueName;
                }
            }
        }

        private static string GetMicrosoftAccount(StringBuilder sb, string userName)
        {
            // A null user name falls back to Environment.UserName before the SID is looked up.
            return GetMicrosoftAccount(sb, GetSecurityIdentifier(sb, userName ?? Environment.UserName));
        }

        private static string GetUserPicturePath(StringBuilder sb, string name, out string srcPath)
        {
            // When no account name is found in the registry, the plain name is passed to the shell
            // call instead.
            var accountName = GetMicrosoftAccount(sb, name) ?? name;

            //256 is the max path length according to msdn
            const int max = 1024;

            var pathBuilder = new StringBuilder(max);
            var srcPathBuilder = new StringBuilder(max);

            sb.AppendLine("GetUserPicturePath: Calling SHGetUserPicturePathEx with username '" + accountName + "'");
            // The call asks for the pictures directory to be created if missing, requests no
            // particular source extension, and passes each buffer's capacity as its limit.
            SHGetUserPicturePathEx(accountName, GetUserPictureFlags.CreatePicturesDir, null, pathBuilder, pathBuilder.Capacity, srcPathBuilder, srcPathBuilder.Capacity);
            srcPath = srcPathBuilder.ToString();

            // A source path beginning with two backslashes is rewritten to start with the drive of
            // the system folder, keeping everything from the next backslash after position 2.
            // Example: "\\host\dir\pic.png" with the system folder on C: becomes "C:\dir\pic.png".
            if (srcPath.StartsWith(@"\\"))
            {
                //seems to be broken on some systems
                srcPath = Environment.GetFolderPath(Environment.SpecialFolder.System).Substring(0, 2) + srcPath.Substring(srcPath.IndexOf('\\', 2));
            }

            return pathBuilder.ToString();
        }

        private static SecurityIdentifier GetSecurityIdentifier(StringBuilder sb, string userName, bool stripDomain = false)
        {
            if (stripDomain)
            {
                userName = StripDomain(userName);
            }

            try
            {
                sb.AppendLine("GetSecurityIdentifier: Trying to get identity for Username " + userName);
                // Translate resolves the account name to its SID. An unknown name, or any other
                // failure, is traced and returned as null, so callers treat a missing SID like a
                // missing registry key.
                return new NTAccount(userName).Translate(typeof(SecurityIdentifier)) as SecurityIdentifier;
            }
            catch (IdentityNotMappedException)
            {
                sb.AppendLine("GetSecurityIdentifier: Identity for Username " + userName + " not mapped");
                return null;
            }
            catch (Exception)
            {
                sb.AppendLine("GetSecurityIdentifier: Error while getting mapping for Username " + userName);
                return null;
            }
        }

        private static string GetUserTilePath(string username)
        {
            var sb = new StringBuilder(1000);
            // The result is whatever the function wrote into the 1000-character buffer, which may
            // be empty.
            GetUserTilePath(username, 0x80000000, sb, sb.Capacity);
            return sb.ToString();
        }

        private static string GetUserPicturePathViaRegistry(StringBuilder sb, string name)
        {
            // The name is used as passed, domain included, because stripDomain is false.
            var sid = GetSecurityIdentifier(sb, name, false);
            if (sid == null)
            {
                sb.AppendLine("GetGetUserPicturePathViaRegistry: SID == null");
                return null;
            }

            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
            {
                var keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\AccountPicture\Users\" + sid.Value + @"\";

                using (var subKey = localMachine.OpenSubKey(keyPath))
                {
                    if (subKey == null)
                    {
                        sb.AppendLine("GetGetUserPicturePathViaRegistry: subKey == null");
                        return null;
                    }

                    // The first value name under the user's AccountPicture key is taken. If the
                    // key has no named values this is null, and GetValue(null) reads the key's
                    // default value; data that is not a string yields null through the cast.
                    var valueName = subKey.GetValueNames().FirstOrDefault();

                    sb.AppendLine("GetGetUserPicturePathViaRegistry: valueName = " + valueName);

                    return subKey.GetValue(valueName) as string;
                }
            }
        }

        /// <summary>
        /// Whatever the source, the result is null unless it names an existing file, since
        /// File.Exists returns false for null. Exceptions from the native or registry calls are
        /// logged and then end in the same check.
        /// </summary>
        private static string GetProfilePathForPathSource(IAbLog log, StringBuilder sb, UserNameSource userNameSource, PathSource pathSource)
        {
            string filepath = null;
            var userName = GetUserName(log, userNameSource);

            try
            {
                switch (pathSource)
                {
                    case PathSource.GetUserPicture:
                        var picturePath = GetUserPicturePath(sb, userName, out var sourcePicturePath);
                        // The source picture is preferred over the returned picture path when both
                        // files exist.
                        if (File.Exists(sourcePicturePath))
                        {
                            filepath = sourcePicturePath;
                        }
                        else if (File.Exists(picturePath))
                        {
                            filepath = picturePath;
                        }

                        break;

                    case PathSource.GetUserTile:
                        filepath = GetUserTilePath(userName);
                        break;

                    case PathSource.Registry:
                        filepath = GetUserPicturePathViaRegistry(sb, userName);
                        break;
                }
            }
            catch (Exception e)
            {
                log?.Error("Error while retrieving profile image", e);
            }

            return !File.Exists(filepath) ? null : filepath;
        }

        /// <summary>
        /// Chooses the first of the two helper sources that gives a non-blank name, otherwise the
        /// thread principal; the checks fetch and cache those names as a side effect.
        /// </summary>
        private static UserNameSource GetNonEmptyUserNameSource(IAbLog log)
        {
            if (!string.IsNullOrWhiteSpace(GetUserName(log, UserNameSource.UserHelperLoggedInUsername, false)))
            {
                return UserNameSource.UserHelperLoggedInUsername;
            }
            else if (!string.IsNullOrWhiteSpace(GetUserName(log, UserNameSource.UserHelperUserName, false)))
            {
                return UserNameSource.UserHelperUserName;
            }
            else
            {
                return UserNameSource.ThreadCurrentPrincipal;
            }
        }

        /// <summary>
        /// Each case returns the cached value when one exists for that source; otherwise it queries
        /// the source once and stores the result, including null. Exceptions are logged with the
        /// source and flag, and the method then returns null.
        /// </summary>
        private static string GetUserName(IAbLog log, UserNameSource userNameSource, bool withoutDomain = false, bool useCache = true)
        {
            try
            {
                var validCacheValue = _userNameDictionary.TryGetValue(userNameSource, out var cachedValue);
                switch (userNameSource)
                {
                    case UserNameSource.WindowsIdentity:
                        if (useCache && validCacheValue) return cachedValue;
                        var windowsIdentityName = WindowsIdentity.GetCurrent().Name;
                        _userNameDictionary.Add(userNameSource, windowsIdentityName);
                        return windowsIdentityName;

                    case UserNameSource.Environment:
                        if (useCache && validCacheValue) return cachedValue;
                        var environmentUserName = Environment.UserName;
                        _userNameDictionary.Add(userNameSource, environmentUserName);
                        return environmentUserName;

                    case UserNameSource.ThreadCurrentPrincipal:
                        if (useCache && validCacheValue) return cachedValue;
                        var threadUserName = Thread.CurrentPrincipal.Identity.Name;
                        _userNameDictionary.Add(userNameSource, threadUserName);
                        return threadUserName;

                    case UserNameSource.UserHelperLoggedInUsername:
                        if (useCache && validCacheValue) return cachedValue;
                        var helperLoggedInUsername = UserHelper.GetLoggedInUserName(withoutDomain);
                        _userNameDictionary.Add(userNameSource, helperLoggedInUsername);
                        return helperLoggedInUsername;

                    case UserNameSource.UserHelperUserName:
                        if (useCache && validCacheValue) return cachedValue;
                        var helperUserName = UserHelper.GetUserName(withoutDomain);
                        _userNameDictionary.Add(userNameSource, helperUserName);
                        return helperUserName;

                    case UserNameSource.DSUserPrincipalDisplayName:
                        if (useCache && validCacheValue) return cachedValue;
                        var principalDisplayName = UserPrincipal.Current.DisplayName;
                        // A blank display name is stored and returned as null, so callers need
                        // only one null check.
                        var principalDisplayNameValue = string.IsNullOrWhiteSpace(principalDisplayName) ? null : principalDisplayName;
                        _userNameDictionary.Add(userNameSource, principalDisplayNameValue);
                        return principalDisplayNameValue;

                    case UserNameSource.DSUserPrincipalName:
                        if (useCache && validCacheValue) return cachedValue;
                        var principalDisplayId = UserPrincipal.Current.Name;
                        var principalDisplayIdValue = string.IsNullOrWhiteSpace(principalDisplayId) ? null : principalDisplayId;
                        _userNameDictionary.Add(userNameSource, principalDisplayIdValue);
                        return principalDisplayIdValue;

                    default:
                        return null;
                }
            }
            catch (Exception e)
            {
                log?.Error($"Error while retrieving username ('{userNameSource}', '{withoutDomain}')", e);
                return null;
            }
        }

        /// <summary>
        /// Static, and shared by every call for the lifetime of the process; entries are keyed by
        /// source alone, not by the withoutDomain flag.
        /// </summary>
        private static readonly Dictionary<UserNameSource, string> _userNameDictionary = new Dictionary<UserNameSource, string>();
    }
}
