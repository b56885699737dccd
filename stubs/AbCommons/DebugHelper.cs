// Stand-in for the maker's AbCommons library (not in this tree): tells whether the code runs inside a designer.
using System.ComponentModel;
using System.Diagnostics;

namespace AbCommons.Helper
{
    public static class DebugHelper
    {
        /// <summary>
        /// True inside a designer: the component model says so, or the process is the designer's host.
        /// </summary>
        public static bool IsDesignTime()
        {
            return LicenseManager.UsageMode == LicenseUsageMode.Designtime
                || Process.GetCurrentProcess().ProcessName == "XDesProc";
        }
    }
}
