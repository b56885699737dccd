// Stand-in for the maker's AbCommons library (not in this tree): the names of the user.
using System;
using System.Security.Principal;

namespace AbCommons.Helper
{
    public static class UserHelper
    {
        /// <summary>
        /// The user signed in to this session, as DOMAIN\name or, without the domain, name.
        /// </summary>
        public static string GetLoggedInUserName(bool withoutDomain)
        {
            return withoutDomain ? Environment.UserName : Environment.UserDomainName + "\\" + Environment.UserName;
        }

        /// <summary>
        /// The account this process runs as, as DOMAIN\name or, without the domain, name.
        /// </summary>
        public static string GetUserName(bool withoutDomain)
        {
            var name = WindowsIdentity.GetCurrent().Name;
            return withoutDomain ? name.Substring(name.LastIndexOf('\\') + 1) : name;
        }
    }
}
