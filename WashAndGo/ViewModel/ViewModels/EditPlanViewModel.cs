/*
 * Drives the form that creates a scheduled cleaning plan or edits an existing one.
 * Schedule-related setters go through SetPropertyAndPrepareConfiguration, which rebuilds the
 * working _automationSettings and the next-run preview whenever a value changes. LoadCleaningPlan
 * switches the form into edit mode from a stored plan, and ResetView returns it to add mode.
 * Create and Save both reload the stored list from JSON and reject settings equal to a stored
 * entry. They then register a scheduled autostart entry through AutostartHelper, write the whole
 * list back through AutomationService and return the automation view to its overview.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Commons.Interfaces;
using MessageBoxHelper;
using WashAndGo.Api.Helper;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Common.Services;
using WashAndGo.Commons.Helpers;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Commons.Model.Storage.v2;
using WashAndGo.Model;

namespace WashAndGo.ViewModel.ViewModels {
    public class EditPlanViewModel : BaseViewModel {
        private readonly IAbLog _log;
        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
        private readonly AutomationService _automationService;
        private readonly string _executablePath;
        /// <summary>
        /// Working copy that PrepareConfiguration keeps overwriting. CanSave compares it with the
        /// loaded plan, and Create or Save add it to the stored list.
        /// </summary>
        private AutomationSettings _automationSettings = new AutomationSettings();
        private CleaningModeViewModel        _selectedCleaningMode;
        private CleaningPlan                 _cleaningPlan;
        private List<AutomationSettings>     _automationSettingList;
        private ScheduleIntervalType         _selectedScheduleIntervalType;
        private bool                         _showDesktopNotifications;
        private string                       _selectedScheduleRunningDay;
        private string                       _selectedScheduleRunningWeek;
        private string                       _selectedScheduleRunningMonth;
        private Visibility _selectedSliderVisibility = Visibility.Collapsed;
        private TimeSpan     _scheduleStartingTime = DateTime.Now.TimeOfDay;
        private TimeSpan     _scheduleStartingTimeWeekly = DateTime.Now.TimeOfDay;
        private TimeSpan     _scheduleStartingTimeMonthly = DateTime.Now.TimeOfDay;
        private DateTime     _scheduleStartingDateDaily = DateTime.Now;
        private DateTime     _scheduleStartingDateMonthly = DateTime.Now;
        private List<DayOfWeek> _selectedWeekDays = new List<DayOfWeek>{ DateTime.Today.DayOfWeek }; //Set today as a weekday selected by default
        private Visibility _saveButtonVisibility = Visibility.Collapsed;
        /// <summary>
        /// True in add mode. In edit mode it is true only when the stored name equals the generated
        /// default, and only then does Save regenerate the name from the current mode and interval
        /// type.
        /// </summary>
        private bool _autoGenerateJobName = true;
        private Visibility _addButtonVisibility;
        /// <summary>
        /// Only the Daily, Weekly and Monthly branches of PrepareConfiguration overwrite this, so
        /// for Single it keeps its last value.
        /// </summary>
        private DateTime? _nextRunTime = DateTime.Now;

        public ObservableCollection<CleaningModeViewModel> CleaningModeViewModels { get; } = new ObservableCollection<CleaningModeViewModel>();
        /// <summary>
        /// These strings are fed to short.Parse in PrepareConfiguration, so every entry must be a
        /// plain number.
        /// </summary>
        public IEnumerable<string> ScheduleRunningDaysList { get; } = new [] {"1", "2", "3", "4", "5", "6"};
        public IEnumerable<string> ScheduleRunningWeeksList { get; } = new [] {"1", "2", "3", "4", "5"};
        public IEnumerable<string> ScheduleRunningMonthList { get; } = new [] {"1", "2", "3", "4", "6", "12"};

        #region Binding

        public CleaningModeViewModel SelectedCleaningMode {
            get => _selectedCleaningMode;
            set => SetPropertyAndPrepareConfiguration(ref _selectedCleaningMode, value);
        }

        public ScheduleIntervalType SelectedScheduleIntervalType {
            get => _selectedScheduleIntervalType;
            set => SetPropertyAndPrepareConfiguration(ref _selectedScheduleIntervalType, value);
        }

        public bool ShowDesktopNotifications {
            get => _showDesktopNotifications;
            set => SetPropertyAndPrepareConfiguration(ref _showDesktopNotifications, value);
        }

        public string SelectedScheduleRunningDay {
            get => _selectedScheduleRunningDay;
            set => SetPropertyAndPrepareConfiguration(ref _selectedScheduleRunningDay, value);
        }

        public string SelectedScheduleRunningWeek {
            get => _selectedScheduleRunningWeek;
            set => SetPropertyAndPrepareConfiguration(ref _selectedScheduleRunningWeek, value);
        }

        public string SelectedScheduleRunningMonth {
            get => _selectedScheduleRunningMonth;
            set => SetPropertyAndPrepareConfiguration(ref _selectedScheduleRunningMonth, value);
        }

        public Visibility SelectedSliderVisibility {
            get => _selectedSliderVisibility;
            set => SetProperty(ref _selectedSliderVisibility, value);
        }

        public TimeSpan ScheduleStartingTime {
            get => _scheduleStartingTime;
            set => SetPropertyAndPrepareConfiguration(ref _scheduleStartingTime, value);
        }

        public TimeSpan ScheduleStartingTimeWeekly {
            get => _scheduleStartingTimeWeekly;
            set => SetPropertyAndPrepareConfiguration(ref _scheduleStartingTimeWeekly, value);
        }

        public TimeSpan ScheduleStartingTimeMonthly {
            get => _scheduleStartingTimeMonthly;
            set => SetPropertyAndPrepareConfiguration(ref _scheduleStartingTimeMonthly, value);
        }

        public DateTime ScheduleStartingDateDaily {
            get => _scheduleStartingDateDaily;
            set => SetPropertyAndPrepareConfiguration(ref _scheduleStartingDateDaily, value);
        }

        public DateTime ScheduleStartingDateMonthly {
            get => _scheduleStartingDateMonthly;
            set => SetPropertyAndPrepareConfiguration(ref _scheduleStartingDateMonthly, value);
        }

        public List<DayOfWeek> SelectedWeekDays {
            get => _selectedWeekDays;
            set => SetPropertyAndPrepareConfiguration(ref _selectedWeekDays, value);
        }

        public List<AutomationSettings> AutomationSettingList {
            get => _automationSettingList;
            private set => SetProperty(ref _automationSettingList, value);
        }

        public Visibility SaveButtonVisibility {
            get => _saveButtonVisibility;
            set => SetProperty(ref _saveButtonVisibility, value);
        }

        public Visibility AddButtonVisibility {
            get => _addButtonVisibility;
            set => SetProperty(ref _addButtonVisibility, value);
        }

        public bool ShowAmPmTime => App.Settings.ShowAmPmTime;
        /// <summary>
        /// Raised from PrepareConfiguration and from settings changes, so the preview follows both
        /// schedule edits and the AM/PM setting.
        /// </summary>
        public string NextRunTime => CleaningPlanViewModel.GetNextRunTime(_nextRunTime, ShowAmPmTime);

        #endregion

        #region Commands

        public ICommand CancelCommand { get; }
        public ICommand CreateCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand SelectScheduleIntervalTypeCommand { get; }
        #endregion

        public EditPlanViewModel (IAbLog log, WashAndGoBaseViewModel washAndGoBaseViewModel, AutomationService automationService) {
            _log = log;
            _washAndGoBaseViewModel = washAndGoBaseViewModel;
            // Lets a change of the AM/PM setting refresh both the time format flag and the
            // formatted next run.
            _washAndGoBaseViewModel.SettingsViewModel.PropertyChanged += SettingsViewModel_PropertyChanged;
            _automationService = automationService;
            // The same path is passed to every AutostartHelper call, both for creating and
            // deleting entries and for the next-run lookup.
            _executablePath = Path.Combine(ApplicationPathHelper.GetApplicationPath(), "WashAndGo.CleanUp.exe");

            // In the designer the constructor stops here, leaving the mode list empty and all
            // commands null.
            if (DebugHelper.IsDesignTime()) {
                return;
            }

            // One view model per CleaningMode value, so a new enum member appears in the list
            // without further changes.
            foreach (var cleaningMode in (CleaningMode[]) Enum.GetValues(typeof(CleaningMode))) {
                var modeViewModel = new CleaningModeViewModel(cleaningMode, true);
                CleaningModeViewModels.Add(modeViewModel);
            }
            // PrepareConfiguration dereferences this selection, so SmartClean must exist among the
            // modes or later rebuilds throw.
            SelectedCleaningMode = CleaningModeViewModels.FirstOrDefault(x => x.CleaningMode == CleaningMode.SmartClean);
            SelectedScheduleIntervalType = ScheduleIntervalType.Single;
            // These are written to the fields, so no rebuild runs for each value. They must hold
            // numbers before any Daily, Weekly or Monthly rebuild, because short.Parse would throw
            // on null.
            _selectedScheduleRunningDay = "1";
            _selectedScheduleRunningWeek = "1";
            _selectedScheduleRunningMonth = "1";

            SaveButtonVisibility = Visibility.Collapsed;
            AddButtonVisibility = Visibility.Visible;
            CancelCommand = new RelayCommand(Back);
            CreateCommand = new RelayCommand(Create);
            SaveCommand = new RelayCommand(Save, CanSave);
            SelectScheduleIntervalTypeCommand = new RelayCommand(SelectScheduleIntervalType);
            
            // One rebuild after all defaults and commands are in place, so the working settings
            // and preview start consistent.
            PrepareConfiguration();
        }

        /// <summary>
        /// Returns the form to add mode. Start times, dates and the notification flag keep their
        /// current values.
        /// </summary>
        public void ResetView() {
            _autoGenerateJobName = true;
            SelectedCleaningMode = CleaningModeViewModels.FirstOrDefault(x => x.CleaningMode == CleaningMode.SmartClean);
            SelectedScheduleIntervalType = ScheduleIntervalType.Single;
            SelectedSliderVisibility = Visibility.Collapsed;
            SaveButtonVisibility = Visibility.Collapsed;
            AddButtonVisibility = Visibility.Visible;
            SelectedScheduleRunningDay = "1";
            SelectedScheduleRunningWeek = "1";
            SelectedScheduleRunningMonth = "1";
            // A new list instance is needed here, because handing back the same list would not be
            // seen as a change.
            SelectedWeekDays = new List<DayOfWeek>{ DateTime.Today.DayOfWeek };
        }

        public void LoadCleaningPlan (CleaningPlan cleaningPlan) {
            var defaultAutomationName = _washAndGoBaseViewModel.AutomationViewModel.AutomationService.GenerateJobName(
                cleaningPlan.AutomationSettings.CleaningMode, cleaningPlan.AutomationSettings.ScheduleIntervalType);
            // A plan whose stored name differs from the generated default counts as user-renamed,
            // and Save keeps that name.
            _autoGenerateJobName = defaultAutomationName == cleaningPlan.AutomationSettings.JobName;
            _cleaningPlan = cleaningPlan;

            SaveButtonVisibility = Visibility.Visible;
            AddButtonVisibility = Visibility.Collapsed;

            // Each of these setters still rebuilds the previous working copy. That copy is
            // replaced by the clone further down.
            ShowDesktopNotifications = _cleaningPlan.AutomationSettings.ShowNotifications;
            SelectedScheduleIntervalType = _cleaningPlan.AutomationSettings.ScheduleIntervalType;
            // All three time fields take the same stored start time, so switching interval type
            // while editing keeps the plan's time.
            ScheduleStartingTime = _cleaningPlan.AutomationSettings.ScheduleSettings.StartDate.TimeOfDay;
            ScheduleStartingTimeWeekly = _cleaningPlan.AutomationSettings.ScheduleSettings.StartDate.TimeOfDay;
            ScheduleStartingTimeMonthly = _cleaningPlan.AutomationSettings.ScheduleSettings.StartDate.TimeOfDay;
            ScheduleStartingDateDaily = _cleaningPlan.AutomationSettings.ScheduleSettings.StartDate;
            ScheduleStartingDateMonthly = _cleaningPlan.AutomationSettings.ScheduleSettings.StartDate;

            // The stored number is turned into text to match the option lists used by the interval
            // pickers.
            var interval = _cleaningPlan.AutomationSettings.ScheduleSettings.Interval.ToString();
            switch (SelectedScheduleIntervalType) {
                case ScheduleIntervalType.Daily:
                    SelectedScheduleRunningDay = interval;
                    break;

                case ScheduleIntervalType.Weekly:
                    SelectedScheduleRunningWeek = interval;
                    SelectedWeekDays = _cleaningPlan.AutomationSettings.ScheduleSettings.ActiveWeekdays;
                    break;

                case ScheduleIntervalType.Monthly:
                    SelectedScheduleRunningMonth = interval;
                    break;
            }

            // The interval slider is shown for every repeating type and hidden only for Single.
            SelectedSliderVisibility = SelectedScheduleIntervalType == ScheduleIntervalType.Single ? Visibility.Collapsed : Visibility.Visible;
            // From here CanSave compares a clone with the untouched stored settings. Any later
            // edit rebuilds this clone, not the stored plan.
            _automationSettings = _cleaningPlan.AutomationSettings.Clone() as WashAndGo.Commons.Model.Storage.v2.AutomationSettings;
            // Set after the clone, so if the mode differs from the current selection, the rebuild
            // it causes writes into the clone.
            SelectedCleaningMode = CleaningModeViewModels.FirstOrDefault(x => x.CleaningMode == _cleaningPlan.AutomationSettings.CleaningMode);
            // The preview is read from the existing scheduled entry. Its name uses the same
            // prefix-plus-SettingId format as DeleteAutostartEntryForSettingId.
            _nextRunTime = AutostartHelper.GetNextRun(_log, AbstractApplication.AppInformation, "WashAndGo_BackgroundCleanup_" + _cleaningPlan.AutomationSettings.SettingId, _executablePath);
        }

        /// <summary>
        /// The rebuild runs only when SetProperty reports a change. CallerMemberName supplies the
        /// calling property's name for the notification.
        /// </summary>
        private void SetPropertyAndPrepareConfiguration<T>(ref T storage, T value, [CallerMemberName] string propertyName = null) {
            if (SetProperty(ref storage, value, propertyName)) {
                PrepareConfiguration();
            }
        }

        /// <summary>
        /// Copies the form state into _automationSettings and recomputes _nextRunTime. For Single,
        /// the ScheduleSettings object and the preview are left as they were.
        /// </summary>
        private void PrepareConfiguration() {
            var           currentDateTime = DateTime.Now;
            TimeSpan      time;
            _automationSettings.CleaningMode = SelectedCleaningMode.CleaningMode;
            _automationSettings.Enabled = true;
            _automationSettings.ShowNotifications = ShowDesktopNotifications;
            _automationSettings.ScheduleIntervalType = SelectedScheduleIntervalType;

            switch (SelectedScheduleIntervalType) {
                case ScheduleIntervalType.Daily:
                    // Daily starts on the picked date at the daily time, with seconds zeroed.
                    _automationSettings.ScheduleSettings = new AutomationScheduleSettings {
                        Interval = short.Parse(SelectedScheduleRunningDay),
                        StartDate = new DateTime(ScheduleStartingDateDaily.Year, ScheduleStartingDateDaily.Month, ScheduleStartingDateDaily.Day,
                                                 ScheduleStartingTime.Hours, ScheduleStartingTime.Minutes, 0, DateTimeKind.Local)
                    };
                    time = new TimeSpan(_automationSettings.ScheduleSettings.StartDate.Hour, _automationSettings.ScheduleSettings.StartDate.Minute, 0);
                    //Set next start date
                    _nextRunTime = GetStartDateOrNextDate(_automationSettings.ScheduleSettings.StartDate, DateTime.Today.AddDays(_automationSettings.ScheduleSettings.Interval), time);
                    break;

                case ScheduleIntervalType.Weekly:
                    // Weekly always starts on today's date with the weekly time. Only the weekday
                    // list and week interval come from the form.
                    _automationSettings.ScheduleSettings = new AutomationScheduleSettings {
                        Interval = short.Parse(SelectedScheduleRunningWeek),
                        ActiveWeekdays = SelectedWeekDays,
                        StartDate = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day,
                                                 ScheduleStartingTimeWeekly.Hours, ScheduleStartingTimeWeekly.Minutes, 0, DateTimeKind.Local)
                    };
                    time = new TimeSpan(_automationSettings.ScheduleSettings.StartDate.Hour, _automationSettings.ScheduleSettings.StartDate.Minute, 0);
                    //Set next start date
                    _nextRunTime = FindNextDayOfWeek(SelectedWeekDays, GetStartDateOrNextDate(_automationSettings.ScheduleSettings.StartDate, DateTime.Today.AddDays(1), time));

                    break;

                case ScheduleIntervalType.Monthly:
                    // The day of the month to repeat on is taken from the picked monthly date.
                    _automationSettings.ScheduleSettings = new AutomationScheduleSettings {
                        Interval = short.Parse(SelectedScheduleRunningMonth),
                        DayOfTheMonth = (short) ScheduleStartingDateMonthly.Day,
                        StartDate = new DateTime(ScheduleStartingDateMonthly.Year, ScheduleStartingDateMonthly.Month, ScheduleStartingDateMonthly.Day,
                                                 ScheduleStartingTimeMonthly.Hours, ScheduleStartingTimeMonthly.Minutes, 0, DateTimeKind.Local) //dd.MM.yyyy hh:mm
                    };
                    time = new TimeSpan(_automationSettings.ScheduleSettings.StartDate.Hour, _automationSettings.ScheduleSettings.StartDate.Minute, 0);
                    //Set next start date
                    _nextRunTime = FindNextDayOfMonth(_automationSettings.ScheduleSettings.DayOfTheMonth, GetStartDateOrNextDate(_automationSettings.ScheduleSettings.StartDate, DateTime.Today.AddDays(1), time),
                    _automationSettings.ScheduleSettings.Interval, _automationSettings.ScheduleSettings.StartDate.Month);
                    break;

                case ScheduleIntervalType.Single:
                    break;
            }

            // Refreshes the preview text and re-queries CanExecute, so the Save button reacts to
            // the rebuilt settings.
            InvokePropertyChanged(nameof(NextRunTime));
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Expects nextDateTime at midnight, as every caller passes DateTime.Today plus days,
        /// because ts is added to it.
        /// </summary>
        private DateTime GetStartDateOrNextDate(DateTime? startingOn, DateTime nextDateTime, TimeSpan ts) {
            if (startingOn.HasValue) {
                // A start in the past is moved to today at ts. Example: start yesterday 18:00 and
                // now 10:00 gives today 18:00, which is returned.
                if (startingOn.Value.Date < DateTime.Today.Date) {
                    startingOn = DateTime.Today.Date + ts;
                }
            }
            
            if (startingOn != null && startingOn.Value > DateTime.Now) {
                return startingOn.Value;
            }
            //Return a next valid date if current date is past
            return nextDateTime += ts;
        }

        /// <summary>
        /// Finds next day from the list of days on or after given a date
        /// </summary>
        private DateTime FindNextDayOfWeek(List<DayOfWeek> dayOfWeekList, DateTime startDate) {
            DayOfWeek startDayOfWeek = startDate.DayOfWeek;
            DayOfWeek dayOfWeek;
            // Days compare in enum order, Sunday 0 to Saturday 6. Example: start on Friday with
            // Monday and Wednesday selected finds no later day, so it wraps to Monday.
            if (dayOfWeekList.Exists(c => c >= startDayOfWeek)) {
                dayOfWeek = dayOfWeekList.Where(c => c >= startDayOfWeek).Min();
            }
            else {
                // An empty list makes FirstOrDefault return Sunday, the enum's zero value, so the
                // result is the next Sunday.
                dayOfWeek = dayOfWeekList.OrderBy(x => x).FirstOrDefault();
            }
            // At most six steps, since every weekday is reached within a week.
            while (startDate.DayOfWeek != dayOfWeek) {
                startDate = startDate.AddDays(1);
            }

            return startDate;
        }
        
        /// <summary>
        /// Finds next day of the month on or after given a date, in the start month or a month
        /// a whole number of intervals after it, as the plan's monthly trigger runs
        /// </summary>
        private DateTime FindNextDayOfMonth(int dayOfTheMonth, DateTime startDate, short interval, int startMonth) {
            // Example: start month March, interval 6, day 15, candidate 2 April. Only March and
            // September pass the month test, so the result is 15 September. Months lacking that
            // day are skipped because the day never matches.
            while (startDate.Day != dayOfTheMonth || (startDate.Month - startMonth + 12) % interval != 0) {
                startDate = startDate.AddDays(1);
            }
            return startDate;
        }
        
        private void SettingsViewModel_PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Matched by name, so the settings view model's property must also be called
            // ShowAmPmTime.
            if (e.PropertyName.Equals(nameof(ShowAmPmTime))) {
                InvokePropertyChanged(nameof(ShowAmPmTime));
                InvokePropertyChanged(nameof(NextRunTime));
            }
        }

        private bool CanSave (object obj) {
            // In add mode _cleaningPlan is null, so the result then rests on how
            // AutomationSettings.Equals treats null.
            return !_automationSettings.Equals(_cleaningPlan?.AutomationSettings);
        }

        private void Create (object obj) {
            // A new SettingId also names the scheduled entry, so every created plan gets its own
            // entry.
            _automationSettings.SettingId = Guid.NewGuid().ToString(); // Unique per setting
            _automationSettings.JobName = _washAndGoBaseViewModel.AutomationViewModel.AutomationService.GenerateJobName(SelectedCleaningMode.CleaningMode, SelectedScheduleIntervalType);
            // Reloaded from storage, so the duplicate and name checks see what is persisted, not
            // cached view models.
            _automationSettingList = _automationService.FetchExistingAutomationJobsFromJson();

            // Must run before the Equals check, because the suffixed name is part of the settings
            // that are compared.
            UpdateJobNameIfRequired(_automationSettingList);

            // An equal stored plan stops creation before any scheduled entry or storage write
            // happens.
            if (_automationSettingList.Exists(c => c.Equals(_automationSettings))) {
                MessageBoxServiceHelper.Instance?.Show(message: "WashAndGo.Automation.EditPlan.PlanAlreadyExists");
                return;
            }

            // Enabled records whether the entry could be created. The plan is stored either way.
            _automationSettings.Enabled = AutostartHelper.CreateAutostartEntry(_log, AbstractApplication.AppInformation, _automationSettings,
                                                                               _executablePath);

            _automationSettingList.Add(_automationSettings);
            SaveAutomationJobsToStorage();
            _washAndGoBaseViewModel.AutomationViewModel.UpdateCleaningPlanViewModels();
            _washAndGoBaseViewModel.AutomationViewModel.SelectedView = "Overview";
        }

        /// <summary>
        /// Writes the whole list, replacing the stored set of plans.
        /// </summary>
        private void SaveAutomationJobsToStorage() {
            _automationService.SetSettings(_automationSettingList);
        }

        private void UpdateJobNameIfRequired (List<AutomationSettings> list) {

            // Example: existing names "Plan" and "Plan 1" with base "Plan". Two names start with
            // the base, so the new name is "Plan 2". Any name sharing the prefix adds to the
            // count.
            if (list.Exists(c => c.JobName != null && c.JobName.Equals(_automationSettings.JobName, StringComparison.OrdinalIgnoreCase))) {
                var count = list.Count(c => c.JobName != null && c.JobName.StartsWith(_automationSettings.JobName, StringComparison.OrdinalIgnoreCase));
                _automationSettings.JobName = $"{_automationSettings.JobName} {count}";
            }
        }

        private void SelectScheduleIntervalType(object obj) {
            // The command parameter must be a boxed ScheduleIntervalType, otherwise this cast
            // throws.
            SelectedScheduleIntervalType = (ScheduleIntervalType)obj;
            SelectedSliderVisibility = SelectedScheduleIntervalType == ScheduleIntervalType.Single ? Visibility.Collapsed : Visibility.Visible;
        }

        private void Save (object obj) {
            var storedAutomationSettingList = _automationService.FetchExistingAutomationJobsFromJson();
            // The plan being edited is dropped first, so the duplicate check cannot match it
            // against itself.
            storedAutomationSettingList.RemoveAll(s => s.SettingId == _cleaningPlan.AutomationSettings.SettingId);

            if (_autoGenerateJobName) {
                _automationSettings.JobName =
                    _washAndGoBaseViewModel.AutomationViewModel.AutomationService.GenerateJobName(SelectedCleaningMode.CleaningMode,
                                                                                                  SelectedScheduleIntervalType);
            }

            // An equal stored plan aborts the save before any scheduled entry is touched.
            if (storedAutomationSettingList.Exists(c => c.Equals(_automationSettings))) {
                MessageBoxServiceHelper.Instance?.Show(message: "WashAndGo.Automation.EditPlan.PlanAlreadyExists");
                return;
            }

            // The old entry is removed before the new one is created. If removal fails, nothing is
            // changed.
            if (!this.DeleteAutostartEntryForSettingId(_cleaningPlan.AutomationSettings.SettingId)) {
                this._log.Warn("Could not delete job with name '" + _cleaningPlan.AutomationSettings.JobName + "' and SettingId '" + _cleaningPlan.AutomationSettings.SettingId + "'");
                MessageBoxServiceHelper.Instance?.Show(message: "WashAndGo.Automation.EditPlan.CannotUpdatePlan");
                return;
            }

            // The clone normally keeps the loaded plan's SettingId, so the entry name stays the
            // same. A new id is made only when none is set.
            if (_automationSettings.SettingId == null) {
                _automationSettings.SettingId = Guid.NewGuid().ToString(); // Unique per setting
            }

            // If creation fails here, the old entry has already been deleted and the stored list
            // is not written.
            if (!AutostartHelper.CreateAutostartEntry(_log, AbstractApplication.AppInformation, _automationSettings, this._executablePath)) {
                this._log.Warn("Could not create job with name '" + _automationSettings.JobName + "' and SettingId '" + _automationSettings.SettingId + "'");
                MessageBoxServiceHelper.Instance?.Show(message: "WashAndGo.Automation.EditPlan.CannotUpdatePlan");
                return;
            }
            storedAutomationSettingList.Add(_automationSettings);
            // The list is kept so SaveAutomationJobsToStorage writes the list with the edited plan
            // in place of the old one.
            _automationSettingList = storedAutomationSettingList;
            SaveAutomationJobsToStorage();
            _washAndGoBaseViewModel.AutomationViewModel.UpdateCleaningPlanViewModels();
            _washAndGoBaseViewModel.AutomationViewModel.SelectedView = "Overview";
        }

        private bool DeleteAutostartEntryForSettingId(string settingId) {
            // The same name format is used by LoadCleaningPlan to look up the next run.
            var jobName = $"WashAndGo_BackgroundCleanup_{settingId}";
            return AutostartHelper.DeleteAutostartEntry(this._log, AbstractApplication.AppInformation, jobName, this._executablePath);
        }

        private void Back (object obj) {
            ResetView();
            // With no plans left, the view goes to the introduction instead of an empty overview.
            _washAndGoBaseViewModel.AutomationViewModel.SelectedView = _washAndGoBaseViewModel.AutomationViewModel.CleaningPlanViewModels.Any() ? "Overview" : "Introduction";
        }
    }
}
