// Stand-in for the maker's AbCommons library (not in this tree): opens addresses in the default browser.
using System.Diagnostics;

namespace AbCommons.Internet
{
    public static class InternetTools
    {
        public static void OpenURL(string url)
        {
            Process.Start(url);
        }
    }
}
