// Stand-in for the maker's GuiUtils library (not in this tree): starting a program, and the handler type of its events.
using System.Diagnostics;

namespace GuiUtils
{
    public static class Helper
    {
        public delegate void Event<T>(object sender, T e);

        /// <summary>
        /// Starts the program with the given arguments.
        /// </summary>
        public static void CreateProcess(string fileName, string arguments)
        {
            Process.Start(new ProcessStartInfo(fileName, arguments));
        }
    }
}
