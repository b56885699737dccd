/*
 * Tracks whether automation or a cleanup is running, keeps both flags in App.Settings, and derives
 * a ready state that is true only when neither is active. A dispatcher timer polls once a second
 * for a named wait handle and copies the result into AutomationActive. Each flag change saves
 * settings, raises its event and recomputes readiness, which raises its own event only when it
 * flips.
 */
using System;
using System.Management;
using WashAndGo.Commons.Services;
using WashAndGo.Common.Services;
using System.Windows.Threading;
using WashAndGo.Commons.Model.Storage.v2;

namespace WashAndGo.Services
{
    public class AutomationActiveEventArgs : EventArgs
    {
        public bool AutomationActive { get; set; }

        public AutomationActiveEventArgs(bool automationActive)
        {
            AutomationActive = automationActive;
        }
    }

    public class CleaningActiveEventArgs : EventArgs
    {
        public bool CleanUpRunning { get; set; }

        public CleaningActiveEventArgs(bool cleaningActive)
        {
            CleanUpRunning = cleaningActive;
        }
    }

    public class WashAndGoReadyEventArgs : EventArgs
    {
        public bool IsWashAndGoReady { get; set; }

        public WashAndGoReadyEventArgs(bool isWashAndGoReady)
        {
            IsWashAndGoReady = isWashAndGoReady;
        }
    }

    public class WorkerService : EventWaitHandleService
    {
        private DispatcherTimer _timer;
        /// <summary>
        /// Starts false; the constructor's first CheckWashAndGoReady runs before any handler can
        /// subscribe, so callers read IsWashAndGoReady for the initial state.
        /// </summary>
        private bool _isWashAndGoReady = false;
        private readonly CleaningResultService _cleaningResultService;

        public event EventHandler<AutomationActiveEventArgs> AutomationActiveChanged;
        public event EventHandler<CleaningActiveEventArgs> CleaningActiveChanged;
        public event EventHandler<WashAndGoReadyEventArgs> WashAndGoReadyChanged;

        /// <summary>
        /// Only the timer sets this. Turning automation off reloads cleaning results before the new
        /// value is saved and announced, so handlers run after the reload.
        /// </summary>
        public bool AutomationActive
        {
            get => App.Settings.AutomationActive;
            private set
            {
                if (App.Settings.AutomationActive != value)
                {
                    if (!value)
                    {
                        _cleaningResultService.Reload();
                    }
                    App.Settings.AutomationActive = value;
                    App.Settings.Save();
                    AutomationActiveChanged?.Invoke(this, new AutomationActiveEventArgs(App.Settings.AutomationActive));
                    CheckWashAndGoReady();
                }
            }
        }

        /// <summary>
        /// Public setter with the same save, raise and recompute order; the event carries the value
        /// read back from settings.
        /// </summary>
        public bool CleaningActive
        {
            get => App.Settings.CleaningActive;
            set
            {
                if (App.Settings.CleaningActive != value)
                {
                    App.Settings.CleaningActive = value;
                    App.Settings.Save();
                    CleaningActiveChanged?.Invoke(this, new CleaningActiveEventArgs(App.Settings.CleaningActive));
                    CheckWashAndGoReady();
                }
            }
        }

        public bool IsWashAndGoReady
        {
            get => _isWashAndGoReady;
            private set
            {
                if (_isWashAndGoReady != value)
                {
                    _isWashAndGoReady = value;
                    WashAndGoReadyChanged?.Invoke(this, new WashAndGoReadyEventArgs(_isWashAndGoReady));
                }
            }
        }

        public WorkerService(CleaningResultService cleaningResultService)
        {
            _cleaningResultService = cleaningResultService;
            CheckForCleanUpIsRunning();
            CheckWashAndGoReady();
        }

        /// <summary>
        /// Creates and starts a one-second DispatcherTimer; its Tick runs on the dispatcher of the
        /// thread that calls this, so the settings updates happen there.
        /// </summary>
        public void CheckForCleanUpIsRunning()
        {
            _timer = new DispatcherTimer();
            _timer.Interval = new TimeSpan(0, 0, 1);
            _timer.Tick += AutomaticCleanUpRunningCheck;
            _timer.Start();
        }

        private void CheckWashAndGoReady()
        {
            IsWashAndGoReady = !AutomationActive && !CleaningActive;
        }

        /// <summary>
        /// Whether the named wait handle exists is taken as whether the automated cleanup runs;
        /// EventWaitHandleExists comes from the base class.
        /// </summary>
        private void AutomaticCleanUpRunningCheck(object sender, EventArgs e)
        {
            AutomationActive = EventWaitHandleExists("Obrotia.WashAndGo.CleanUp");
        }
    }
}
