/*
 * Polls the process table every ten seconds and reports which of seven browsers and mail clients
 * have stopped running since the previous poll. The constructor takes one process snapshot and
 * hands it to a CheckProcesses instance for each program, so the first tick compares against the
 * state at construction. Each tick saves every instance's running flag, refreshes all seven from
 * one new snapshot, and raises ProcessesClosed with those that went from running to not running.
 * Start and Stop only toggle the timer, and the per-program state carries over a stop.
 */
using GuiUtils;
using System.Collections.Generic;
using System.Diagnostics;
using System.Timers;

namespace WashAndGo
{
    class ProcessWatcher
    {
        public enum Processes
        {
            Chrome,
            InternetExplorer,
            FireFox,
            Opera,
            Safari,
            Outlook,
            Thunderbird
        }

        #region Members

        private CheckProcesses m_chrome;
        private CheckProcesses m_ie;
        private CheckProcesses m_firefox;
        private CheckProcesses m_opera;
        private CheckProcesses m_safari;
        private CheckProcesses m_outlook;
        private CheckProcesses m_thunderbird;

        /// <summary>
        /// Interval is in milliseconds, so a program closed and reopened within ten seconds is
        /// never reported.
        /// </summary>
        System.Timers.Timer m_timer = new System.Timers.Timer(10000);

        #endregion

        #region Events

        public event GuiUtils.Helper.Event<List<Processes>>  ProcessesClosed;

        #endregion

        #region Properties

        /// <summary>
        /// Reflects whether polling is active, not whether any watched program is running.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return m_timer.Enabled;
            }
        }

        #endregion

        #region CTOR

        public ProcessWatcher()
        {
            Process[] processes = Process.GetProcesses();
            m_chrome = new CheckProcesses(CheckProcesses.CHROME, processes);
            m_ie = new CheckProcesses(CheckProcesses.INTERNETEXPLORER, processes);
            m_firefox = new CheckProcesses(CheckProcesses.FIREFOX, processes);
            m_opera = new CheckProcesses(CheckProcesses.OPERA, processes);
            m_safari = new CheckProcesses(CheckProcesses.SAFARI, processes);
            m_outlook = new CheckProcesses(CheckProcesses.OUTLOOK, processes);
            m_thunderbird = new CheckProcesses(CheckProcesses.THUNDERBIRD, processes);

            m_timer.Elapsed += m_timer_Elapsed;
            // Polling stays off until Start is called, so constructing a watcher has no ongoing
            // cost.
            m_timer.Enabled = false;
        }

        #endregion

        #region Public

        public void Start()
        {
            m_timer.Start();
        }

        public void Stop()
        {
            m_timer.Stop();
        }

        /// <summary>
        /// Maps a value to a display name; a value outside the seven cases yields an empty string.
        /// </summary>
        public static string ProcessesToString(Processes process)
        {
            string result = string.Empty;
            switch (process)
            {
                case Processes.Chrome:
                    result = "Google Chrome";
                    break;

                case Processes.FireFox:
                    result = "Mozilla Firefox";
                    break;

                case Processes.InternetExplorer:
                    result = "Internet Explorer";
                    break;

                case Processes.Opera:
                    result = "Opera";
                    break;

                case Processes.Safari:
                    result = "Safari";
                    break;

                case Processes.Outlook:
                    result = "Outlook";
                    break;

                case Processes.Thunderbird:
                    result = "Thunderbird";
                    break;
            }

            return result;
        }

        #endregion

        #region Private

        /// <summary>
        /// With no SynchronizingObject set here, Elapsed runs on a thread-pool thread, so
        /// ProcessesClosed handlers run there too.
        /// </summary>
        private void m_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Previous flags must be read before Refresh, otherwise the comparison below would
            // only see the new state.
            bool chrome = m_chrome.IsRunning;
            bool ie = m_ie.IsRunning;
            bool firefox = m_firefox.IsRunning;
            bool opera = m_opera.IsRunning;
            bool safari = m_safari.IsRunning;
            bool outlook = m_outlook.IsRunning;
            bool thunderbird = m_thunderbird.IsRunning;

            // One shared snapshot judges all seven programs at the same moment and avoids seven
            // process enumerations.
            Process[] processes = Process.GetProcesses();
            m_chrome.Refresh(processes);
            m_ie.Refresh(processes);
            m_firefox.Refresh(processes);
            m_opera.Refresh(processes);
            m_safari.Refresh(processes);
            m_outlook.Refresh(processes);
            m_thunderbird.Refresh(processes);
            
            List<Processes> stoppedProcesses = new List<Processes>();
            // Example: Chrome running last tick (true) and absent now (false) adds Chrome; a
            // program that starts between ticks (false to true) is not reported.
            if (!m_chrome.IsRunning && chrome) { stoppedProcesses.Add(Processes.Chrome); }
            if (!m_ie.IsRunning && ie) { stoppedProcesses.Add(Processes.InternetExplorer); }
            if (!m_firefox.IsRunning && firefox) { stoppedProcesses.Add(Processes.FireFox); }
            if (!m_opera.IsRunning && opera) { stoppedProcesses.Add(Processes.Opera); }
            if (!m_safari.IsRunning && safari) { stoppedProcesses.Add(Processes.Safari); }
            if (!m_outlook.IsRunning && outlook) { stoppedProcesses.Add(Processes.Outlook); }
            if (!m_thunderbird.IsRunning && thunderbird) { stoppedProcesses.Add(Processes.Thunderbird); }

            // Fires only when at least one program closed, and is skipped when nobody has
            // subscribed.
            if (stoppedProcesses.Count > 0 && ProcessesClosed != null) { ProcessesClosed(this, stoppedProcesses); }
        }

        #endregion
    }
}
