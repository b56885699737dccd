/*
 * Exposes the automatic-cleaning settings to the settings view, on top of a settings base built
 * from the application information, settings, log, language and the registered user's email. Most
 * getters read straight from App.Settings, and setters raise a change and then write back to
 * App.Settings, so the private fields mainly carry change notification.
 * SelectedAutomatisationIndex maps a position in AutomatisationList to an AutoClean value, and
 * AutomatisationList builds its choices anew on each read. ShowAmPmTime is the only setter here
 * that calls Save.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using AbCommons.Enums;
using AbCommons.Helper;
using AbCommons.Interfaces;
using AbCommons.Singleton;
using AbCommons.Types;
using AbDefault;
using AbDefault.ViewModel.ViewModels.Settings;
using AbHelper;
using AbLanguage.AbLanguage;
using AbLogger;
using AbRegistration;
using AbUpdate;
using NmGui;
using NmGui.Model.ValueObject;
using WashAndGo.Dialog.Schedule;
using WashAndGo.Helper;
using WashAndGo.Model;
using WashAndGo.Model.Settings;
using WashAndGo.Model.Setup;
using WashAndGo.Model.ValueObject.Settings;

namespace WashAndGo.ViewModel.ViewModels
{
    public class SettingsViewModel
        : SettingsViewModelBase
    {
        /// <summary>
        /// Last index read or set; the -1 branch of the setter uses it to restore the previous
        /// choice.
        /// </summary>
        private int _selectedAutomatisationIndex;
        private DailyContainer _dailyAutomatisation;
        private WeeklyContainer _weeklyAutomatisation;
        /// <summary>
        /// Filled from the settings when the instance is created, but AutoCleaning's getter still
        /// reads App.Settings, not this field.
        /// </summary>
        private AutoClean _autoCleaning = App.Settings.AutoCleaning;
        private List<AutomatisationValueObject> _automatisationList;
        /// <summary>
        /// Set only by the second constructor; stays null when the parameterless one is used.
        /// </summary>
        private WashAndGoBaseViewModel _washAndGoBaseViewModel;

        public SettingsViewModel()
            : base(
                applicationInformation: AbstractApplication.AppInformation,
                settings: App.Settings,
                log: AbstractApplication.Log,
                language: AbstractApplication.Language,
                username: AbRegistrationFacade.GetUserEmail())
        {
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the base is built before the parent view
        /// model is stored.
        /// </summary>
        public SettingsViewModel(WashAndGoBaseViewModel washAndGoBaseViewModel)
            : this()
        {
            _washAndGoBaseViewModel = washAndGoBaseViewModel;
        }

        /// <summary>
        /// A change is raised as the settings' own change of ShowAmPmTime, which the plans listen for.
        /// </summary>
        public bool ShowAmPmTime
        {
            get { return App.Settings.ShowAmPmTime; }
            set
            {
                App.Settings.ShowAmPmTime = value;
                Save();
            }
        }

        public void Save()
        {
            this.SaveSettings();
        }

        public AutoClean AutoCleaning
        {
            get { return App.Settings.AutoCleaning; }
            set
            {
                // The write to App.Settings on the next line follows whether or not SetProperty
                // found a change.
                this.SetProperty(ref _autoCleaning, value);
                App.Settings.AutoCleaning = _autoCleaning;
            }
        }

        public int SelectedAutomatisationIndex
        {
            get
            {
                // The index is the position of the current setting in AutomatisationList:
                // OnStartup 0, WeeklySchedule 1, DailySchedule 2, None 3. A setting not in the
                // list, such as OnIdle, gives -1.
                AutoClean ac = App.Settings.AutoCleaning;
                var index = AutomatisationList.FindIndex(p => p.AutoCleanId == ac);
                _selectedAutomatisationIndex = index;
                return index;
            }
            set
            {
                // -1 means no selection. The setting becomes OnIdle, the field is set to 4, and
                // the previous index is then applied again below. For example, with lastValue 2,
                // DailySchedule is chosen again.
                if (value == -1)
                {
                    var lastValue = _selectedAutomatisationIndex;
                    AutoCleaning = AutoClean.OnIdle;
                    this.SetProperty(ref _selectedAutomatisationIndex, 4);
                    value = lastValue;
                }
                // Each choice first passes through None, so the final assignment is a change even
                // when the same choice is picked again.
                ViewHelper.ExecuteOnGuiThread(() =>
                {
                    if (value == 0)
                    {
                        AutoCleaning = AutoClean.None;
                        AutoCleaning = AutoClean.OnStartup;
                    }
                    if (value == 1)
                    {
                        AutoCleaning = AutoClean.None;
                        AutoCleaning = AutoClean.WeeklySchedule;
                    }
                    if (value == 2)
                    {
                        AutoCleaning = AutoClean.None;
                        AutoCleaning = AutoClean.DailySchedule;
                    }
                    if (value == 3)
                    {
                        AutoCleaning = AutoClean.None;
                    }
                    // A value outside 0 to 3 leaves AutoCleaning as it was but is still stored as
                    // the index.
                    this.SetProperty(ref _selectedAutomatisationIndex, value);
                });
            }
        }

        public DailyContainer DailyAutomatisation
        {
            get { return App.Settings.AutoCleaningDailyTiming; }
            set
            {
                // Same pattern as AutoCleaning: the getter reads the settings, so the field only
                // carries the notification.
                this.SetProperty(ref _dailyAutomatisation, value);
                App.Settings.AutoCleaningDailyTiming = _dailyAutomatisation;
            }
        }

        public WeeklyContainer WeeklyAutomatisation
        {
            get { return App.Settings.AutoCleaningWeeklyTiming; }
            set
            {
                this.SetProperty(ref _weeklyAutomatisation, value);
                App.Settings.AutoCleaningWeeklyTiming = _weeklyAutomatisation;
            }
        }

        /// <summary>
        /// Builds a new list of new value objects on every read, picking up current translations
        /// and schedules. The order of entries here defines the indices used by
        /// SelectedAutomatisationIndex.
        /// </summary>
        public List<AutomatisationValueObject> AutomatisationList
        {
            get
            {
                _automatisationList = new List<AutomatisationValueObject>
                {
                    new AutomatisationWithDescriptionValueObject
                    {
                        AutoCleanId = AutoClean.OnStartup,
                        ShortDescription = App.Settings.GetTranslatedString("dlg.forms.auto.autostartup.title"),
                        IsRecommend =  true,
                        Description = App.Settings.GetTranslatedString("dlg.forms.auto.autostartup.text")
                    },
                    new AutomatisationWeeklyValueObject()
                    {
                        AutoCleanId = AutoClean.WeeklySchedule,
                        Schedule = WeeklyAutomatisation,
                        ShortDescription = App.Settings.GetTranslatedString("dlg.interval.weekly.title"),
                        Description = App.Settings.GetTranslatedString("dlg.interval.weekly.title"),
                    },
                    new AutomatisationDailyValueObject()
                    {
                        AutoCleanId = AutoClean.DailySchedule,
                        Schedule = DailyAutomatisation,
                        ShortDescription = App.Settings.GetTranslatedString("dlg.forms.auto.idle.title"),                        
                        Description = App.Settings.GetTranslatedString("dlg.forms.auto.idle.text")

                    },
                    new AutomatisationWithDescriptionValueObject
                    {   AutoCleanId = AutoClean.None,
                        ShortDescription = App.Settings.GetTranslatedString("dlg.forms.auto.none.title"),
                        IsRecommend = false,
                        Description = App.Settings.GetTranslatedString("dlg.forms.auto.none.text")
                    }
                };
                return _automatisationList;
            }
            // A list assigned here is replaced at the next read, because the getter always
            // rebuilds it.
            set { this.SetProperty(ref _automatisationList, value); }
        }
    }
}
