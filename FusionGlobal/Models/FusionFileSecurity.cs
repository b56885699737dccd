/*
 * Reads a file's access control list and keeps up to three rules, one each for the file's owner,
 * BUILTIN\Users and BUILTIN\Administrators, preferring a rule set directly on the file over an
 * inherited one. Both constructors run the same scan, one from a path and one from a scanner
 * FileEntry. Each then scores the first role that has a rule into Priority through SetPriority,
 * checking the owner first, then Users, then Administrators. Equals compares two instances by the
 * type and rights of the first role both have.
 */
using AbMft.FileSystemScanner;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace FusionGlobal.Models
{
    public class FusionFileSecurity
    {
        public FileEntry FusionEntry { get; set; }

        public string Owner { get; set; }
        /// <summary>
        /// Despite its name, this holds the rule whose identity matches the file owner, not the
        /// account running the process.
        /// </summary>
        public FileSystemAccessRule CurrentUserAccessRule { get; set; }
        public FileSystemAccessRule UserAccessRule { get; set; }
        public FileSystemAccessRule AdminAccessRule { get; set; }

        public FileAccessPriority Priority { get; set; }

        public AuthorizationRuleCollection AclCollection { get; set; }

        /// <summary>
        /// True only when the owner rule's rights equal FullControl exactly; a rule with Modify,
        /// for example, gives false.
        /// </summary>
        public bool HasReadWriteAccess()
        {
            return CurrentUserAccessRule.FileSystemRights == FileSystemRights.FullControl;
        }

        /// <summary>
        /// A missing file ends construction early and leaves every rule, Owner and AclCollection
        /// null, with Priority at its default. Other exceptions from GetAccessControl propagate to
        /// the caller.
        /// </summary>
        public FusionFileSecurity(string filePath)
        {
            FusionEntry = null;
            FileSecurity fSecurity = null;

            try
            {
                fSecurity = File.GetAccessControl(filePath);
            }
            catch (FileNotFoundException)
            {
                return;
            }

            // Both explicit and inherited rules are read, with identities translated to account
            // names so they can be compared with the owner string and the built-in group names.
            AclCollection = fSecurity.GetAccessRules(true, true, typeof(NTAccount));
            Owner = fSecurity.GetOwner(typeof(NTAccount)).ToString();

            // For each identity the first matching rule is kept, and it is replaced only when the
            // held rule is inherited and a later one is explicit. For example, an inherited Read
            // rule followed by an explicit Modify rule leaves the Modify rule. The chain is
            // else-if, so a rule matching the owner is never also taken as a Users or
            // Administrators rule. The Users name is compared case-sensitively, while the other
            // two ignore case.
            foreach (FileSystemAccessRule rule in AclCollection)
            {
                if (rule.IdentityReference.Value.Equals(Owner, System.StringComparison.OrdinalIgnoreCase))
                {
                    if (CurrentUserAccessRule != null && CurrentUserAccessRule.IsInherited && !rule.IsInherited)
                        CurrentUserAccessRule = rule;
                    else if (CurrentUserAccessRule == null)
                        CurrentUserAccessRule = rule;
                }
                else if (rule.IdentityReference.Value.Equals("BUILTIN\\Users"))
                {
                    if (UserAccessRule != null && UserAccessRule.IsInherited && !rule.IsInherited)
                        UserAccessRule = rule;
                    else if (UserAccessRule == null)
                        UserAccessRule = rule;
                }
                else if (rule.IdentityReference.Value.Equals("BUILTIN\\Administrators", System.StringComparison.OrdinalIgnoreCase))
                {
                    if (AdminAccessRule != null && AdminAccessRule.IsInherited && !rule.IsInherited)
                        AdminAccessRule = rule;
                    else if (AdminAccessRule == null)
                        AdminAccessRule = rule;
                }
            }
            // Only one role is scored: the owner rule if one was found, otherwise Users, otherwise
            // Administrators. With none of them, Priority is NotSet.
            if (CurrentUserAccessRule != null) SetPriority(CurrentUserAccessRule, FileAccessRole.CurrentUser);
            else if (UserAccessRule != null) SetPriority(UserAccessRule, FileAccessRole.User);
            else if (AdminAccessRule != null) SetPriority(AdminAccessRule, FileAccessRole.Administrator);
            else Priority = FileAccessPriority.NotSet;
        }

        /// <summary>
        /// Runs the same scan as the path constructor, but GetAccessControl exceptions, including
        /// one for a missing file, propagate to the caller.
        /// </summary>
        public FusionFileSecurity(FileEntry entry)
        {
            FusionEntry = entry;

            FileSecurity fSecurity = File.GetAccessControl(entry.FullPath);

            AclCollection = fSecurity.GetAccessRules(true, true, typeof(NTAccount));
            Owner = fSecurity.GetOwner(typeof(NTAccount)).ToString();

            foreach (FileSystemAccessRule rule in AclCollection)
            {
                if (rule.IdentityReference.Value.Equals(Owner, System.StringComparison.OrdinalIgnoreCase))
                {
                    if (CurrentUserAccessRule != null && CurrentUserAccessRule.IsInherited && !rule.IsInherited)
                        CurrentUserAccessRule = rule;
                    else if (CurrentUserAccessRule == null)
                        CurrentUserAccessRule = rule;
                }
                else if (rule.IdentityReference.Value.Equals("BUILTIN\\Users"))
                {
                    if (UserAccessRule != null && UserAccessRule.IsInherited && !rule.IsInherited)
                        UserAccessRule = rule;
                    else if (UserAccessRule == null)
                        UserAccessRule = rule;
                }
                else if (rule.IdentityReference.Value.Equals("BUILTIN\\Administrators", System.StringComparison.OrdinalIgnoreCase))
                {
                    if (AdminAccessRule != null && AdminAccessRule.IsInherited && !rule.IsInherited)
                        AdminAccessRule = rule;
                    else if (AdminAccessRule == null)
                        AdminAccessRule = rule;
                }
            }
            if (CurrentUserAccessRule != null) SetPriority(CurrentUserAccessRule, FileAccessRole.CurrentUser);
            else if (UserAccessRule != null) SetPriority(UserAccessRule, FileAccessRole.User);
            else if (AdminAccessRule != null) SetPriority(AdminAccessRule, FileAccessRole.Administrator);
            else Priority = FileAccessPriority.NotSet;
        }
        /// <summary>
        /// Maps the rule's rights to a tier for the given role, testing from strongest to weakest
        /// so the first match wins. HasFlag requires every bit of the tested value, so Modify,
        /// whose bits include ReadAndExecute and Write, lands in High. Plain ReadAndExecute lands
        /// in Low, and a Write-only rule without read bits gives NotSet.
        /// </summary>
        private void SetPriority(FileSystemAccessRule rule, FileAccessRole role)
        {
            if (rule.AccessControlType.HasFlag(AccessControlType.Allow))
            {
                //Logic for Various Priorities.
                if (rule.FileSystemRights.HasFlag(FileSystemRights.FullControl))
                {
                    //If Current User has full control set to highest.
                    switch (role)
                    {
                        case FileAccessRole.CurrentUser:
                            Priority = FileAccessPriority.CU_VeryHigh;
                            break;
                        case FileAccessRole.User:
                            Priority = FileAccessPriority.U_VeryHigh;
                            break;
                        case FileAccessRole.Administrator:
                            Priority = FileAccessPriority.A_VeryHigh;
                            break;
                        default:
                            break;
                    }
                }
                else if (rule.FileSystemRights.HasFlag(FileSystemRights.ReadAndExecute) && rule.FileSystemRights.HasFlag(FileSystemRights.Modify))
                {
                    switch (role)
                    {
                        case FileAccessRole.CurrentUser:
                            Priority = FileAccessPriority.CU_High;
                            break;
                        case FileAccessRole.User:
                            Priority = FileAccessPriority.U_High;
                            break;
                        case FileAccessRole.Administrator:
                            Priority = FileAccessPriority.A_High;
                            break;
                        default:
                            break;
                    }
                }
                else if (rule.FileSystemRights.HasFlag(FileSystemRights.ReadAndExecute) && rule.FileSystemRights.HasFlag(FileSystemRights.Write))
                {
                    switch (role)
                    {
                        case FileAccessRole.CurrentUser:
                            Priority = FileAccessPriority.CU_Medium;
                            break;
                        case FileAccessRole.User:
                            Priority = FileAccessPriority.U_Medium;
                            break;
                        case FileAccessRole.Administrator:
                            Priority = FileAccessPriority.A_Medium;
                            break;
                        default:
                            break;
                    }
                }
                else if (rule.FileSystemRights.HasFlag(FileSystemRights.ReadAndExecute))
                {
                    switch (role)
                    {
                        case FileAccessRole.CurrentUser:
                            Priority = FileAccessPriority.CU_Low;
                            break;
                        case FileAccessRole.User:
                            Priority = FileAccessPriority.U_Low;
                            break;
                        case FileAccessRole.Administrator:
                            Priority = FileAccessPriority.A_Low;
                            break;
                        default:
                            break;
                    }
                }
                else if (rule.FileSystemRights.HasFlag(FileSystemRights.Read))
                {
                    switch (role)
                    {
                        case FileAccessRole.CurrentUser:
                            Priority = FileAccessPriority.CU_VeryLow;
                            break;
                        case FileAccessRole.User:
                            Priority = FileAccessPriority.U_VeryLow;
                            break;
                        case FileAccessRole.Administrator:
                            Priority = FileAccessPriority.A_VeryLow;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    Priority = FileAccessPriority.NotSet;
                }
            }
        }

        /// <summary>
        /// Compares only the first role present on both sides, checked in the order owner, Users,
        /// Administrators. Only that rule's allow or deny type and its rights are compared, not the
        /// identity or inheritance. If no role is present on both sides, the instances count as
        /// equal. For example, if only one side has an owner rule but both have Users rules, the
        /// Users rules decide.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (CurrentUserAccessRule != null && ((FusionFileSecurity)obj).CurrentUserAccessRule != null)
            {
                if (CurrentUserAccessRule.AccessControlType == ((FusionFileSecurity)obj).CurrentUserAccessRule.AccessControlType
                    && CurrentUserAccessRule.FileSystemRights == ((FusionFileSecurity)obj).CurrentUserAccessRule.FileSystemRights)
                {
                    return true;
                }
                return false;
            }
            else if (UserAccessRule != null && ((FusionFileSecurity)obj).UserAccessRule != null)
            {
                if (UserAccessRule.AccessControlType == ((FusionFileSecurity)obj).UserAccessRule.AccessControlType
                    && UserAccessRule.FileSystemRights == ((FusionFileSecurity)obj).UserAccessRule.FileSystemRights)
                {
                    return true;
                }
                return false;
            }
            else if (AdminAccessRule != null && ((FusionFileSecurity)obj).AdminAccessRule != null)
            {
                if (AdminAccessRule.AccessControlType == ((FusionFileSecurity)obj).AdminAccessRule.AccessControlType
                    && AdminAccessRule.FileSystemRights == ((FusionFileSecurity)obj).AdminAccessRule.FileSystemRights)
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
