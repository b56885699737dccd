/*
 * Finds and ends processes whose name matches a given name. Each instance keeps the processes
 * matched at its last Refresh, taken either from the live system or from a process array the
 * caller passes in. IsRunning and Kill both work on that stored list, so they reflect the state at
 * the last refresh, not the current one.
 */
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;

namespace WashAndGo.Commons.Helpers
{
    class CheckProcessHelper
    {
        /// <summary>
        /// Values are process names without the .exe extension, as Process.ProcessName reports
        /// them; matching ignores case.
        /// </summary>
        public static readonly string CHROME = "CHROME";
        public static readonly string FIREFOX = "FIREFOX";
        public static readonly string INTERNETEXPLORER = "IEXPLORE";
        public static readonly string OPERA = "OPERA";
        public static readonly string SAFARI = "SAFARI";
        public static readonly string EDGE = "MSEDGE";

        public static readonly string OUTLOOK = "OUTLOOK";
        public static readonly string THUNDERBIRD = "THUNDERBIRD";
        public static readonly string OUTLOOKEXPRESS = "MSIMN";
        public static readonly string WINMAIL = "WINMAIL";
        public static readonly string WINLMAIL = "WINLMAIL";

        private List<Process> _processes;

        public string Name { get; private set; }
        /// <summary>
        /// Reports whether the last refresh found at least one match; it does not query the system
        /// again.
        /// </summary>
        public bool IsRunning { get { return _processes.Count > 0; } }

        public CheckProcessHelper(string name)
        {
            this.Name = name;
            this.Refresh();
        }

        /// <summary>
        /// Takes a snapshot from the caller so several instances can share one Process.GetProcesses
        /// call.
        /// </summary>
        public CheckProcessHelper(string name, Process[] processes)
        {
            this.Name = name;
            this.Refresh(processes);
        }

        public void Refresh()
        {
            this.Refresh(Process.GetProcesses());
        }

        public void Refresh(Process[] processes)
        {
            // Compares both names in upper case, so a process named "chrome" matches CHROME;
            // several processes with the same name are all kept.
            _processes = processes.Where(x => x.ProcessName.ToUpper().Equals(this.Name.ToUpper()))?.ToList() ?? new List<Process>();
        }

        /// <summary>
        /// Tries each matched process in turn and ignores any failure, such as a process that has
        /// already exited, so one failed kill does not stop the rest.
        /// </summary>
        public void Kill()
        {
            foreach (var process in _processes)
            {
                try
                {
                    process.Kill();
                }
                catch
                {
                }
            }
        }
    }
}
