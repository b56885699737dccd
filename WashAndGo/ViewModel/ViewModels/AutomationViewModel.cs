/*
 * Backs the automation screen with two kinds of data. One is a single setting loaded from
 * automation.json: daily or weekly time, interval, weekdays, cleaning mode and notifications. The
 * other is the list of cleaning plans, which the second service keeps in automations.json. Every
 * settings setter and the weekday handler change the in-memory settings under the lock, set the
 * changed flag, and at once rewrite the scheduled autostart entry and save the app settings.
 * automation.json itself is written only by ProcessAutomationSettings, which a five-second timer
 * calls, so several quick edits become one write. The constructor loads the settings before it
 * starts the timer, because every getter reads _automationSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using AbBrowser.Core.Service;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Commons.Interfaces;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Commons.Helpers;
using WashAndGo.Helper;
using WashAndGo.Model.Enums;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Commons.Model.Storage;
using WashAndGo.Commons.Model.Storage.v1;
using WashAndGo.Model;

namespace WashAndGo.ViewModel.ViewModels
{
    public class AutomationViewModel : BaseViewModel
    {
        /// <summary>
        /// Parent view model, handed on to each CleaningPlanViewModel.
        /// </summary>
        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
        private readonly IAbLog _log;
        /// <summary>
        /// Service for the older single setting in automation.json. It is read once in
        /// InitAutomationSettings and written only in ProcessAutomationSettings.
        /// </summary>
        private readonly AutomationService _automationService;
        /// <summary>
        /// Program that every autostart entry starts, both the single entry written here and the
        /// per-plan entries looked up in UpdateCleaningPlanViewModels.
        /// </summary>
        private readonly string _executablePath;

        /// <summary>
        /// Calls ProcessAutomationSettings from a thread-pool thread, which is why the edits and
        /// the write share _lock.
        /// </summary>
        private System.Timers.Timer _timer;
        /// <summary>
        /// Guards the setters and the weekday handler that change _automationSettings and the
        /// changed flag, and the timer's write. CleaningActive does not take it.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// In-memory copy of automation.json, edited by the setters and written back by
        /// ProcessAutomationSettings.
        /// </summary>
        private AutomationSettings _automationSettings;
        /// <summary>
        /// Cached daily and weekly times, so the hour setter can keep the current minutes and the
        /// minute setter the current hours.
        /// </summary>
        private TimeSpan _dailyTime;
        private TimeSpan _weeklyTime;
        /// <summary>
        /// Set by each edit and cleared only after a successful write, so the timer writes only
        /// when something changed.
        /// </summary>
        private bool _automationSettingsChanged;

        /// <summary>
        /// Always replaced as a whole, never changed in place, so that SetProperty raises the
        /// change notice.
        /// </summary>
        private List<CleaningPlanViewModel> _cleaningPlanViewModels = new List<CleaningPlanViewModel>();
        private string _selectedView;

        /// <summary>
        /// The cleaning plans, one scheduled task each.
        /// </summary>
        public WashAndGo.Common.Services.AutomationService AutomationService { get; }

        public List<CleaningPlanViewModel> CleaningPlanViewModels
        {
            get => _cleaningPlanViewModels;
            private set => SetProperty(ref _cleaningPlanViewModels, value);
        }

        /// <summary>
        /// "Overview" (the plans), "Introduction" (no plan yet) or "EditPlan".
        /// </summary>
        public string SelectedView
        {
            get => _selectedView;
            set => SetProperty(ref _selectedView, value);
        }

        public EditPlanViewModel EditPlanViewModel { get; }

        public bool ShowNotifications
        {
            get => _automationSettings.ShowNotifications;
            set
            {
                lock (_lock)
                {
                    _automationSettings.ShowNotifications = value;
                    InvokePropertyChanged();
                    _automationSettingsChanged = true;
                    SaveAutostartSettings();
                }
            }
        }

        public CleaningMode SelectedCleaningMode
        {
            get => _automationSettings.CleaningMode;
            set
            {
                lock (_lock)
                {
                    _automationSettings.CleaningMode = value;
                    InvokePropertyChanged();
                    _automationSettingsChanged = true;
                    SaveAutostartSettings();
                }
            }
        }

        /// <summary>
        /// Stored in the app settings, not in automation.json. The new value is stored before
        /// SaveAutostartSettings runs, because that method reads this property to decide whether to
        /// add or delete the entry.
        /// </summary>
        public bool CleaningActive
        {
            get => App.Settings.AutomationActive;
            set
            {
                App.Settings.AutomationActive = value;
                SaveAutostartSettings();
            }
        }

        /// <summary>
        /// Rebuilds the TimeSpan with seconds set to zero. For example, 07:15 with minutes set to
        /// 30 becomes 07:30. Out-of-range minutes roll over: 75 minutes at hour 7 gives 08:15.
        /// Unlike the interval setters, this setter raises no change notice.
        /// </summary>
        public int SelectedDailyMinutes
        {
            get => _dailyTime.Minutes;
            set
            {
                lock (_lock)
                {
                    _dailyTime = new TimeSpan(_dailyTime.Hours, value, 0);
                    _automationSettings.DailySettings.Time = _dailyTime;
                    _automationSettingsChanged = true;
                    SaveAutostartSettings();
                }
            }
        }

        /// <summary>
        /// Keeps the cached minutes. Hours above 23 carry into whole days, so Hours then reads only
        /// the remainder (25 gives 1).
        /// </summary>
        public int SelectedDailyHours
        {
            get => _dailyTime.Hours;
            set
            {
                lock (_lock)
                {
                    _dailyTime = new TimeSpan(value, _dailyTime.Minutes, 0);
                    _automationSettings.DailySettings.Time = _dailyTime;
                    _automationSettingsChanged = true;
                    SaveAutostartSettings();
                }
            }
        }

        public short SelectedDailyInterval
        {
            get => _automationSettings.DailySettings.Interval;
            set
            {
                lock (_lock)
                {
                    _automationSettings.DailySettings.Interval = value;
                    InvokePropertyChanged();
                    _automationSettingsChanged = true;
                    SaveAutostartSettings();
                }
            }
        }

        public int SelectedWeeklyMinutes
        {
            get => _weeklyTime.Minutes;
            set
            {
                lock (_lock)
                {
                    _weeklyTime = new TimeSpan(_weeklyTime.Hours, value, 0);
                    _automationSettings.WeeklySettings.Time = _weeklyTime;
                    _automationSettingsChanged = true;
                    SaveAutostartSettings();
                }
            }
        }

        public int SelectedWeeklyHours
        {
            get => _weeklyTime.Hours;
            set
            {
                lock (_lock)
                {
                    _weeklyTime = new TimeSpan(value, _weeklyTime.Minutes, 0);
                    _automationSettings.WeeklySettings.Time = _weeklyTime;
                    _automationSettingsChanged = true;
                    SaveAutostartSettings();
                }
            }
        }

        public short SelectedWeeklyInterval
        {
            get => _automationSettings.WeeklySettings.Interval;
            set
            {
                lock (_lock)
                {
                    _automationSettings.WeeklySettings.Interval = value;
                    InvokePropertyChanged();
                    _automationSettingsChanged = true;
                    SaveAutostartSettings();
                }
            }
        }

        /// <summary>
        /// Decides whether the daily or the weekly settings feed the autostart entry in
        /// SaveAutostartSettings.
        /// </summary>
        public ScheduleIntervalType SelectedScheduleIntervalType
        {
            get => _automationSettings.ScheduleIntervalType;
            set
            {
                lock (_lock)
                {
                    _automationSettings.ScheduleIntervalType = value;
                    InvokePropertyChanged();
                    _automationSettingsChanged = true;
                    SaveAutostartSettings();
                }
            }
        }

        /// <summary>
        /// One entry per weekday, Monday first and Sunday last. A change to any entry rebuilds
        /// WeeklySettings.ActiveWeekdays.
        /// </summary>
        public List<WeekDayViewModel> WeekDayViewModels { get; set; }

        public List<CleaningMode> CleaningModes { get; set;}

        public ICommand ToggleAutomatedCleaningCommand { get; set; }
        public ICommand ToggleNotificationsCommand { get; set; }

        /// <summary>
        /// Builds two services over two files in the local app data folder: automation.json for the
        /// single setting and automations.json for the plan list.
        /// </summary>
        public AutomationViewModel(WashAndGoBaseViewModel washAndGoBaseViewModel, IAbLog log)
        {
            _log = log;
            _automationService = new AutomationService(log, new StorageEndpoint<AutomationSettings>(log, ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation), "automation.json"));
            _executablePath = Path.Combine(ApplicationPathHelper.GetApplicationPath(), "WashAndGo.CleanUp.exe");
            _washAndGoBaseViewModel = washAndGoBaseViewModel;
            AutomationService = new WashAndGo.Common.Services.AutomationService(log, AbstractApplication.Language, AbstractApplication.AppInformation,
                new StorageEndpoint<List<WashAndGo.Commons.Model.Storage.v2.AutomationSettings>>(log, ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation), "automations.json"));

            // In the designer nothing is loaded, no timer starts, and EditPlanViewModel and the
            // lists are not filled.
            if (DebugHelper.IsDesignTime()) return;

            InitCommands();
            InitAutomationSettings();
            // The timer starts only after the settings are loaded, so its first tick has a
            // settings object to write.
            InitSettingsTimer();

            CleaningModes = Enum.GetValues(typeof(CleaningMode)).Cast<CleaningMode>().ToList();

            // The plans and the editor listen to the settings screen, which must exist by now.
            EditPlanViewModel = new EditPlanViewModel(log, washAndGoBaseViewModel, AutomationService);
            // The plan list must be built before the view is chosen: with no stored plan the
            // introduction shows instead of the overview.
            UpdateCleaningPlanViewModels();
            SelectedView = CleaningPlanViewModels.Any() ? "Overview" : "Introduction";
        }

        /// <summary>
        /// Lists the stored plans (the first time with the single job of older versions taken
        /// over), each with the state and next run of its task.
        /// </summary>
        public void UpdateCleaningPlanViewModels()
        {
            // Each plan's task is found by its entry name, "WashAndGo_BackgroundCleanup_" followed
            // by the plan's SettingId, together with the shared executable path.
            CleaningPlanViewModels = AutomationService.FetchExistingAutomationJobsFromJson().Select(settings =>
            {
                var (isEnabled, nextRun) = AutostartHelper.GetAutostartEntryStatusAndNextRun(_log, AbstractApplication.AppInformation,
                    "WashAndGo_BackgroundCleanup_" + settings.SettingId, _executablePath);
                // A plan counts as active only when the reported state is exactly true.
                return new CleaningPlanViewModel(_log, AbstractApplication.AppInformation, this, _washAndGoBaseViewModel,
                    new CleaningPlan { AutomationSettings = settings, IsActive = isEnabled == true, JobNextRunTime = nextRun });
            }).ToList();
        }

        /// <summary>
        /// Stores a plan changed in place (its new name) and lists the plans again.
        /// </summary>
        public void UpdateCleaningPlanViewModel(WashAndGo.Commons.Model.Storage.v2.AutomationSettings automationSettings)
        {
            // Afterwards the whole list is rebuilt, so references to earlier CleaningPlanViewModel
            // objects no longer belong to CleaningPlanViewModels.
            AutomationService.UpdateAutomationSetting(automationSettings);
            UpdateCleaningPlanViewModels();
        }

        /// <summary>
        /// Writes the single setting at most once per call. It runs on each timer tick and, when no
        /// edit has happened since the last write, returns without touching the file.
        /// </summary>
        public void ProcessAutomationSettings()
        {
            lock (_lock)
            {
                if (!_automationSettingsChanged) return;

                // The flag is cleared after the write; under the lock no edit can come between
                // the two.
                _automationService.SetSettings(_automationSettings);
                _automationSettingsChanged = false;
            }
        }

        private void InitCommands()
        {
            ToggleAutomatedCleaningCommand = new RelayCommand(ToggleAutomatedCleaning);
            ToggleNotificationsCommand = new RelayCommand(ToggleNotifications);
        }

        /// <summary>
        /// Loads automation.json and fills the fields directly instead of going through the
        /// setters. Loading therefore sets no changed flag, rewrites no autostart entry and saves
        /// nothing; it only raises change notices so the bound controls show the loaded values.
        /// </summary>
        private void InitAutomationSettings()
        {
            _automationSettings = _automationService.GetSettings();

            var weekDayCollection = new List<WeekDayViewModel>();
            // DayOfWeek starts with Sunday, so Sunday is skipped in the loop and appended last,
            // giving Monday to Saturday and then Sunday.
            foreach (var value in Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>())
            {
                if (value == DayOfWeek.Sunday) continue; //will be added after iteration
                // Each day starts ticked when the stored ActiveWeekdays contains it. The handler
                // is attached after the constructor has set the value, so loading triggers no
                // save.
                var weekDayViewModel = new WeekDayViewModel(value, _automationSettings.WeeklySettings.ActiveWeekdays.Contains(value));
                weekDayViewModel.PropertyChanged += OnWeekDayViewModelChanged;
                weekDayCollection.Add(weekDayViewModel);
            }
            var lastWeekDayViewModel = new WeekDayViewModel(DayOfWeek.Sunday, _automationSettings.WeeklySettings.ActiveWeekdays.Contains(DayOfWeek.Sunday));
            lastWeekDayViewModel.PropertyChanged += OnWeekDayViewModelChanged;
            weekDayCollection.Add(lastWeekDayViewModel);

            WeekDayViewModels = weekDayCollection;
            InvokePropertyChanged(nameof(WeekDayViewModels));

            InvokePropertyChanged(nameof(SelectedScheduleIntervalType));

            // The caches are filled before their notices so the hour and minute getters return the
            // loaded time.
            _weeklyTime = _automationSettings.WeeklySettings.Time;
            InvokePropertyChanged(nameof(SelectedWeeklyHours));
            InvokePropertyChanged(nameof(SelectedWeeklyMinutes));
            InvokePropertyChanged(nameof(SelectedWeeklyInterval));

            _dailyTime = _automationSettings.DailySettings.Time;
            InvokePropertyChanged(nameof(SelectedDailyHours));
            InvokePropertyChanged(nameof(SelectedDailyMinutes));
            InvokePropertyChanged(nameof(SelectedDailyInterval));
        }

        private void InitSettingsTimer()
        {
            // Interval is in milliseconds: every five seconds the timer checks the changed flag
            // and writes the file if needed. The timer repeats until stopped.
            _timer = new System.Timers.Timer();
            _timer.Interval = 5000;
            _timer.Elapsed += (sender, e) => ProcessAutomationSettings();
            _timer.Start();
        }

        /// <summary>
        /// Runs on any property change of any day view model. It rebuilds ActiveWeekdays from
        /// scratch in list order, so ticking Friday and then Monday gives [Monday, Friday].
        /// </summary>
        private void OnWeekDayViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            lock (_lock)
            {
                _automationSettings.WeeklySettings.ActiveWeekdays = WeekDayViewModels.Where(x => x.IsActive)
                    .Select(y => y.DayOfWeek).ToList();

                _automationSettingsChanged = true;
                InvokePropertyChanged(nameof(WeekDayViewModels));

                SaveAutostartSettings();
            }
        }

        /// <summary>
        /// Called from inside the lock by the settings setters and the weekday handler, and without
        /// the lock by CleaningActive. It uses a single entry named "WashAndGo_BackgroundCleanup",
        /// without the per-plan suffix.
        /// </summary>
        private void SaveAutostartSettings()
        {
            // Weekly type takes the weekly time, interval and days; any other type takes the daily
            // ones.
            var interval = _automationSettings.ScheduleIntervalType == ScheduleIntervalType.Weekly ? _automationSettings.WeeklySettings : _automationSettings.DailySettings;
            // The start is today's date plus the time of day. For example, a time of 07:30 gives
            // today at 07:30. The nested initializer fills the ScheduleSettings object that the v2
            // settings already hold, so that property must not be null.
            if (CleaningActive)
                AutostartHelper.SettingAutostartEntryByScheduleIntervalSetting(_log, AbstractApplication.AppInformation,
                    "WashAndGo_BackgroundCleanup", _executablePath, new WashAndGo.Commons.Model.Storage.v2.AutomationSettings { ScheduleIntervalType = _automationSettings.ScheduleIntervalType,
                        ScheduleSettings = { StartDate = DateTime.Today + interval.Time, Interval = interval.Interval, ActiveWeekdays = interval.ActiveWeekdays } }, true);
            else
                AutostartHelper.DeleteAutostartEntry(_log, AbstractApplication.AppInformation, "WashAndGo_BackgroundCleanup", _executablePath);

            // Saved in both branches, which also persists a changed CleaningActive.
            App.Settings.Save();
        }

        /// <summary>
        /// The CleaningActive setter raises no notice itself, so the command raises it after
        /// toggling.
        /// </summary>
        private void ToggleAutomatedCleaning(object obj)
        {
            CleaningActive = !CleaningActive;
            InvokePropertyChanged(nameof(CleaningActive));
        }

        private void ToggleNotifications(object obj)
        {
            ShowNotifications = !ShowNotifications;
            InvokePropertyChanged(nameof(ShowNotifications));
        }
    }
}
