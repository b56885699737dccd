// Stand-in for the maker's GuiUtils library (not in this tree): whether a program runs, by its process name. The
// work is done by WashAndGo.Commons' CheckProcessHelper.
using System.Diagnostics;
using WashAndGo.Commons.Helpers;

namespace GuiUtils
{
    public class CheckProcesses
    {
        public static readonly string CHROME = CheckProcessHelper.CHROME;
        public static readonly string INTERNETEXPLORER = CheckProcessHelper.INTERNETEXPLORER;
        public static readonly string FIREFOX = CheckProcessHelper.FIREFOX;
        public static readonly string OPERA = CheckProcessHelper.OPERA;
        public static readonly string SAFARI = CheckProcessHelper.SAFARI;
        public static readonly string OUTLOOK = CheckProcessHelper.OUTLOOK;
        public static readonly string THUNDERBIRD = CheckProcessHelper.THUNDERBIRD;

        private readonly CheckProcessHelper _helper;

        public CheckProcesses(string name, Process[] processes)
        {
            _helper = new CheckProcessHelper(name, processes);
        }

        /// <summary>
        /// Whether the program ran at the last look (the constructor or Refresh).
        /// </summary>
        public bool IsRunning => _helper.IsRunning;

        public void Refresh(Process[] processes)
        {
            _helper.Refresh(processes);
        }
    }
}
