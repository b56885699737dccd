/*
 * Keeps the list of automation jobs in a JSON store and, when that list is empty, migrates a
 * single job from the older automation.json format. FetchExistingAutomationJobsFromJson reads the
 * list through GetSettings. If nothing is stored, it reads the old record, converts it, swaps the
 * old autostart entry for a new one, and writes the result back with SetSettings.
 * UpdateAutomationSetting replaces a job by SettingId with the same read-then-write steps. All
 * reads and writes of both stores go through one static lock shared by every instance.
 */
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using WashAndGo.Commons.Model.Storage;
using WashAndGo.Commons.Model.Storage.v2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using AbCommons.Helper;
using AbCommons.Models;
using WashAndGo.Commons.Helpers;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Api.Model.Enums;

namespace WashAndGo.Common.Services
{
    public class AutomationService
    {
        private readonly IAbLog _log;
        private readonly ILanguage _language;
        private readonly AppInformation _appInformation;
        private readonly StorageEndpoint<List<AutomationSettings>> _storageEndpoint;

        /// <summary>
        /// Full path of WashAndGo.CleanUp.exe in the application folder; both autostart calls in
        /// the conversion point at it.
        /// </summary>
        private readonly string _executablePath;

        public AutomationService(IAbLog log, ILanguage language, AppInformation appInformation, StorageEndpoint<List<AutomationSettings>> storageEndpoint)
        {
            _log = log;
            _language = language;
            _appInformation = appInformation;
            _storageEndpoint = storageEndpoint;

            _executablePath = Path.Combine(ApplicationPathHelper.GetApplicationPath(), "WashAndGo.CleanUp.exe");
            _log?.Info("Initialized Automation Service");
        }
        
        /// <summary>
        /// Returns the stored jobs and runs the migration only when the store yields none. Because
        /// the converted job is written back, later calls find it and skip the migration. If
        /// conversion yields null, an empty list is written and the migration is tried again on the
        /// next call.
        /// </summary>
        public List<AutomationSettings> FetchExistingAutomationJobsFromJson()
        {
            var automationSettings = GetSettings();
            if (!automationSettings.Any())
            {
                // The old format holds one settings object, not a list, under automation.json in
                // the local app data folder.
                var v1StorageEndpoint = new StorageEndpoint<WashAndGo.Commons.Model.Storage.v1.AutomationSettings>(_log, ApplicationPathHelper.GetApplicationLocalAppDataPath(_appInformation), "automation.json");
                var oldAutomationSetting = GetOldAutomationSettings(v1StorageEndpoint);
                
                var convertedSetting = ConvertOldAutomationSettings(oldAutomationSetting);
                if (convertedSetting != null)
                {
                    automationSettings.Add(convertedSetting);
                }
                SetSettings(automationSettings);
            }

            return automationSettings;
        }

        #region Commons

        /// <summary>
        /// Static, so every instance of this class serializes its storage reads and writes on the
        /// same object.
        /// </summary>
        private static readonly object _storageLock = new object();
        
        /// <summary>
        /// Always returns a list: a null or empty read becomes a new empty list that the caller may
        /// add to.
        /// </summary>
        public List<AutomationSettings> GetSettings()
        {
            lock (_storageLock)
            {
                var settings = _storageEndpoint.Read(true);
                if (settings == null || !settings.Any())
                {
                    return new List<AutomationSettings>();
                }
                return settings;
            }
        }

        public void SetSettings(List<AutomationSettings> settings)
        {
            lock (_storageLock)
            {
                _storageEndpoint.Write(settings);
            }
        }

        private WashAndGo.Commons.Model.Storage.v1.AutomationSettings GetOldAutomationSettings(StorageEndpoint<WashAndGo.Commons.Model.Storage.v1.AutomationSettings> storageEndpoint)
        {
            lock (_storageLock)
            {
                return storageEndpoint.Read(false);
            }
        }

        /// <summary>
        /// Maps one old job onto the new model, enables it and names it with GenerateJobName. Any
        /// exception, such as one from a null DailySettings or WeeklySettings object, is logged and
        /// turns into null, so nothing is added to the list.
        /// </summary>
        private AutomationSettings ConvertOldAutomationSettings(WashAndGo.Commons.Model.Storage.v1.AutomationSettings automationSettings)
        {
            if (automationSettings == null)
            {
                return null;
            }
            
            try
            {
                var newAutomationSetting = new AutomationSettings
                {
                    ScheduleIntervalType = automationSettings.ScheduleIntervalType,
                    CleaningMode = automationSettings.CleaningMode,
                    ShowNotifications = automationSettings.ShowNotifications,
                    Enabled = true,
                    JobName = GenerateJobName(automationSettings.CleaningMode, automationSettings.ScheduleIntervalType)
                };

                var newScheduleSettings = new AutomationScheduleSettings();
                // Only Daily and Weekly get schedule settings; for any other interval type
                // ScheduleSettings is not assigned here.
                switch (automationSettings.ScheduleIntervalType)
                {
                    case ScheduleIntervalType.Daily:
                        newScheduleSettings.Interval = automationSettings.DailySettings.Interval;
                        newScheduleSettings.ActiveWeekdays = automationSettings.DailySettings.ActiveWeekdays;
                        // The old record kept only a time of day, so it is placed on today's date:
                        // a Time of 14:30 gives a StartDate of today at 14:30.
                        newScheduleSettings.StartDate = DateTime.Today + automationSettings.DailySettings.Time;
                        
                        newAutomationSetting.ScheduleSettings = newScheduleSettings;
                        break;
                    case ScheduleIntervalType.Weekly:
                        newScheduleSettings.Interval = automationSettings.WeeklySettings.Interval;
                        newScheduleSettings.ActiveWeekdays = automationSettings.WeeklySettings.ActiveWeekdays;
                        newScheduleSettings.StartDate = DateTime.Today + automationSettings.WeeklySettings.Time;
                        
                        newAutomationSetting.ScheduleSettings = newScheduleSettings;
                        break;
                    default:
                        break;
                }

                
                // The old entry is removed before the new one is created. The boolean results only
                // decide what is logged, and the converted job is returned either way.
                if (AutostartHelper.DeleteAutostartEntry(_log, _appInformation, "WashAndGo_BackgroundCleanup", _executablePath))
                {
                    _log.Info("Removed old automation entry.");
                }

                if (AutostartHelper.CreateAutostartEntry(_log, _appInformation, newAutomationSetting, _executablePath))
                {
                    _log.Info("Create new automation entry.");
                }
                
                return newAutomationSetting;
            }
            catch(Exception e)
            {
                _log?.Error("Error while converting automation", e);
                return null;
            }
        }

        /// <summary>
        /// Builds a localized name from the template and two translated labels. The key suffix is
        /// CleanOnEveryStart for None and the type name plus Clean otherwise, so Weekly looks up
        /// WashAndGo.Automation.WeeklyClean.Title.
        /// </summary>
        public string GenerateJobName(CleaningMode cleaningMode, ScheduleIntervalType jobType)
        {
            var template = _language.GetTranslation("WashAndGo.Automation.JobNameTemplate");
            var cleaningModeLabel = _language.GetTranslation($"WashAndGo.CleaningMode.{cleaningMode}");
            var jobTypeKey = jobType == ScheduleIntervalType.None ? "CleanOnEveryStart" : $"{jobType}Clean";
            var jobTypeLabel = _language.GetTranslation($"WashAndGo.Automation.{jobTypeKey}.Title");
            
            return template.Format(
                CleaningMode => cleaningModeLabel,
                JobType => jobTypeLabel
            );
        }

        /// <summary>
        /// Upserts by SettingId: every stored job with that id is removed and the given one
        /// appended, so an updated job moves to the end of the list. A null argument changes
        /// nothing.
        /// </summary>
        public void UpdateAutomationSetting(AutomationSettings automationSettings)
        {
            if (automationSettings == null)
            {
                return;
            }

            var storedSettings = GetSettings();
            storedSettings.RemoveAll(s => s.SettingId == automationSettings.SettingId);
            storedSettings.Add(automationSettings);

            SetSettings(storedSettings);   
        }

        #endregion
    }
}
