/*
 * Presents one stored CleaningPlan in the automation list and carries out its delete, edit, rename
 * and on/off actions. Each plan maps to an autostart entry, named from its SettingId, that
 * launches the cleanup executable. Delete and Toggle change that entry first and only touch the
 * stored automation settings when the entry change succeeds. After a change, the owning
 * AutomationViewModel rebuilds its plan view models, and Edit and Delete also switch its
 * SelectedView. The next-run text is formatted from the plan's next run time and refreshed when
 * the language or the 12/24-hour setting changes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbGui.Controls.Dialogs.AbMessageBox;
using AbLanguage;
using AbLanguage.Model;
using AbLog.Commons.Interfaces;
using AbCommons.Helper;
using AbCommons.Models;
using WashAndGo.Commons.Helpers;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Commons.Model.Storage.v2;
using WashAndGo.Common.Services;
using WashAndGo.Model;
using WashAndGo.View.Dialogs;

namespace WashAndGo.ViewModel.ViewModels
{
    public class CleaningPlanViewModel : BaseViewModel
    {
        #region Members

        private readonly IAbLog _log;
        private readonly AppInformation _appInformation;
        private readonly CleaningPlan _cleaningPlan;
        /// <summary>
        /// Full path of WashAndGo.CleanUp.exe in the application folder, passed to every autostart
        /// create and delete call.
        /// </summary>
        private readonly string _executablePath;
        private readonly AutomationService _automationService;
        private readonly AutomationViewModel _automationViewModel;
        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;

        private object _glyph;
        private double _glyphHeight;
        private double _glyphWidth;

        #endregion Members

        #region Properties

        public object Glyph
        {
            get => _glyph;
            set => SetProperty(ref _glyph, value);
        }

        public double GlyphHeight
        {
            get => _glyphHeight;
            set => SetProperty(ref _glyphHeight, value);
        }

        public double GlyphWidth
        {
            get => _glyphWidth;
            set => SetProperty(ref _glyphWidth, value);
        }

        /// <summary>
        /// Writes to the plan model only; the autostart entry is changed by Toggle, not by this
        /// setter.
        /// </summary>
        public bool IsActive
        {
            get => _cleaningPlan.IsActive;
            set
            {
                _cleaningPlan.IsActive = value;
                InvokePropertyChanged(nameof(IsActive));
            }
        }

        public string Name
        {
            // The display name lives in the plan's automation settings, so renaming edits that
            // settings object in place.
            get => _cleaningPlan.AutomationSettings.JobName;
            set
            {
                _cleaningPlan.AutomationSettings.JobName = value;
                InvokePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Null when the plan has no next run time. The format follows the ShowAmPmTime setting
        /// read at each access.
        /// </summary>
        public string NextRunTime => GetNextRunTime(_cleaningPlan?.JobNextRunTime, App.Settings.ShowAmPmTime);

        public bool ShowNextRuntime => CanShowNextRunTime();

        #endregion Properties

        #region Commands

        public ICommand DeleteCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand RenameCommand { get; private set; }
        public ICommand ToggleCommand { get; private set; }

        #endregion Commands

        #region Constructor

        public CleaningPlanViewModel(IAbLog log,
                                     AppInformation appInformation,
                                     AutomationViewModel automationViewModel,
                                     WashAndGoBaseViewModel washAndGoBaseViewModel,
                                     CleaningPlan cleaningPlan)
        {
            _log = log;
            _appInformation = appInformation;
            _automationViewModel = automationViewModel;
            _washAndGoBaseViewModel = washAndGoBaseViewModel;
            _cleaningPlan = cleaningPlan;
            _executablePath = System.IO.Path.Combine(ApplicationPathHelper.GetApplicationPath(), "WashAndGo.CleanUp.exe");
            _automationService = _automationViewModel.AutomationService;

            // Listens to the settings view model so that switching the time format re-formats
            // NextRunTime.
            _washAndGoBaseViewModel.SettingsViewModel.PropertyChanged += SettingsViewModel_PropertyChanged;

            InitGlyph();
            InitCommands();
            AbstractApplication.Language.LanguageChanged += LanguageChanged;
        }

        #endregion Constructor

        #region Methods

        private void LanguageChanged(LanguageMeta newLanguage)
        {
            InvokePropertyChanged(nameof(ShowNextRuntime));
            InvokePropertyChanged(nameof(NextRunTime));
        }

        private void SettingsViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // nameof yields just ShowAmPmTime, which is compared against the property name the
            // settings view model raises.
            if (e.PropertyName.Equals(nameof(App.Settings.ShowAmPmTime)))
            {
                InvokePropertyChanged(nameof(ShowNextRuntime));
                InvokePropertyChanged(nameof(NextRunTime));
            }
        }

        private void InitGlyph()
        {
            try
            {
                // Picks a glyph template and size per schedule type; any other type leaves Glyph
                // null and both sizes at zero. A failed resource lookup is only logged at debug
                // level.
                switch (_cleaningPlan.AutomationSettings.ScheduleIntervalType)
                {
                    case ScheduleIntervalType.Startup:
                        Glyph = Application.Current.TryFindResource("RocketGlyph") as DataTemplate;
                        GlyphHeight = 41;
                        GlyphWidth = 41;
                        break;

                    case ScheduleIntervalType.Daily:
                        Glyph = Application.Current.TryFindResource("ClockGlyph") as DataTemplate;
                        GlyphHeight = 49;
                        GlyphWidth = 49;
                        break;

                    case ScheduleIntervalType.Weekly:
                        Glyph = Application.Current.TryFindResource("WeeklyGlyph") as DataTemplate;
                        GlyphHeight = 47;
                        GlyphWidth = 47;
                        break;

                    case ScheduleIntervalType.Monthly:
                        Glyph = Application.Current.TryFindResource("MonthlyGlyph") as DataTemplate;
                        GlyphHeight = 41;
                        GlyphWidth = 41;
                        break;
                }
            }
            catch (Exception ex)
            {
                _log?.Debug($"Error while retrieving glyph for {nameof(CleaningPlanViewModel)}", ex);
            }
        }

        private void InitCommands()
        {
            DeleteCommand = new RelayCommand(Delete);
            EditCommand = new RelayCommand(Edit);
            RenameCommand = new RelayCommand(Rename);
            ToggleCommand = new RelayCommand(Toggle);
        }

        private void Delete(object obj)
        {
            // The entry name is the fixed prefix followed by SettingId, the same name Toggle
            // builds.
            var entryName = "WashAndGo_BackgroundCleanup_" + _cleaningPlan.AutomationSettings.SettingId;
            if (AutostartHelper.DeleteAutostartEntry(_log, _appInformation, entryName, _executablePath))
            {
                // Removes every stored setting with this plan's SettingId from the full list, then
                // saves the whole list back.
                var allSettings = _automationViewModel.AutomationService.GetSettings();
                allSettings.RemoveAll(e => e.SettingId == _cleaningPlan.AutomationSettings.SettingId);
                _automationViewModel.AutomationService.SetSettings(allSettings);
                // The plan list is refreshed before it is checked for remaining plans. Overview is
                // shown if any remain, Introduction otherwise.
                _automationViewModel.UpdateCleaningPlanViewModels();

                _automationViewModel.SelectedView = _automationViewModel.CleaningPlanViewModels.Any() ? "Overview" : "Introduction";
            }
        }

        private void Edit(object obj)
        {
            // Switches to the edit view and hands this plan to the edit view model.
            _automationViewModel.SelectedView = "EditPlan";
            _automationViewModel.EditPlanViewModel.LoadCleaningPlan(_cleaningPlan);
        }

        private void Rename(object obj)
        {
            // The dialog view model receives this instance. When the dialog closes,
            // EvaluateChangeAutomationNameDialogResult decides whether the list is refreshed.
            var vm = new ChangeAutomationNameDialogViewModel(_log, this);
            var vw = new ChangeAutomationNameDialog { DataContext = vm };
            AbMessageBox.ShowInternal(vw, null, MessageBoxButton.OK, null, null, null, null, false, null, EvaluateChangeAutomationNameDialogResult, true, null);
        }

        private void Toggle(object obj)
        {
            // The current state decides the direction: an active plan has its autostart entry
            // deleted, and an inactive one gets an entry created from its settings.
            var isEnabled = _cleaningPlan.IsActive;

            bool success;
            var entryName = "WashAndGo_BackgroundCleanup_" + _cleaningPlan.AutomationSettings.SettingId;
            if (isEnabled)
            {
                success = AutostartHelper.DeleteAutostartEntry(_log, _appInformation, entryName, _executablePath);
            }
            else
            {
                success = AutostartHelper.CreateAutostartEntry(_log, _appInformation, _cleaningPlan.AutomationSettings, _executablePath);
            }

            // On failure the error is logged and the plan keeps its previous state, so model and
            // settings stay unchanged.
            if (!success)
            {
                _log?.Error($"Error while toggling the cleaning plan '{_cleaningPlan.AutomationSettings.SettingId}");
                return;
            }

            // IsActive and Enabled are kept equal, and only this plan's setting is persisted
            // through the automation service.
            _cleaningPlan.IsActive = !_cleaningPlan.IsActive;
            _cleaningPlan.AutomationSettings.Enabled = _cleaningPlan.IsActive;
            _automationService.UpdateAutomationSetting(_cleaningPlan.AutomationSettings);

            _automationViewModel.UpdateCleaningPlanViewModels();

            // Next-run notifications are raised only after enabling.
            if (_cleaningPlan.AutomationSettings.Enabled)
            {
                InvokePropertyChanged(nameof(ShowNextRuntime));
                InvokePropertyChanged(nameof(NextRunTime));
            }
        }

        private void EvaluateChangeAutomationNameDialogResult(MessageBoxResult result)
        {
            // Any result other than OK skips the refresh.
            if (result == MessageBoxResult.OK)
            {
                _automationViewModel.UpdateCleaningPlanViewModel(_cleaningPlan.AutomationSettings);
            }
        }

        /// <summary>
        /// Uses the current culture's day and month names. For example, a run at 15:05 ends in
        /// 03:05 PM with showAmPmTime in an English culture and in 15:05 otherwise. A null input
        /// gives null.
        /// </summary>
        public static string GetNextRunTime(DateTime? dateTime, bool showAmPmTime)
        {
            var format = showAmPmTime ? "dddd, dd MMMM yyyy, hh:mm tt" : "dddd, dd MMMM yyyy, HH:mm";
            return dateTime?.ToString(format, CultureInfo.CurrentCulture);
        }

        private bool CanShowNextRunTime()
        {
            // Startup plans never show a next run time, and neither do inactive plans.
            return _cleaningPlan.IsActive && _cleaningPlan.AutomationSettings.ScheduleIntervalType != ScheduleIntervalType.Startup;
        }

        #endregion Methods
    }
}
