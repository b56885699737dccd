using System;
using System.Collections.Generic;
using AbLanguage;
using AbLog;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Common.Services;
using WashAndGo.Commons.Helpers;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Commons.Model.Storage;
using WashAndGo.Commons.Model.Storage.v2;
using Xunit;

namespace WashAndGo.Tests.Commons
{
    [Collection("Environment")]
    public class AutomationServiceTests : IDisposable
    {
        /// <summary>
        /// The same executable name is passed to every AutostartHelper call, alongside the task
        /// name.
        /// </summary>
        private const string Executable = "WashAndGo.CleanUp.exe";
        /// <summary>
        /// Each test instance gets its own application folder for automations.json and the log.
        /// </summary>
        private readonly CommonsStore _store = new CommonsStore();
        private readonly AutomationService _service;

        public AutomationServiceTests()
        {
            // These are only the strings the two plans in this class need.
            var language = new Language(new Dictionary<string, string>
            {
                ["WashAndGo.Automation.JobNameTemplate"] = "{CleaningMode} - {JobType}",
                ["WashAndGo.CleaningMode.Express"] = "Express",
                ["WashAndGo.CleaningMode.Intensive"] = "Intensive",
                ["WashAndGo.Automation.WeeklyClean.Title"] = "weekly",
                ["WashAndGo.Automation.DailyClean.Title"] = "daily",
            });
            _service = new AutomationService(new FileLog(System.IO.Path.Combine(_store.Folder, "test.log")), language, _store.App, new StorageEndpoint<List<AutomationSettings>>(null, _store.Folder, "automations.json"));
        }

        public void Dispose() => _store.Dispose();

        /// <summary>
        /// This steps from start by stepDays until a run lies after now and fits. For example,
        /// start today 9:00 with step 1 and Mondays only gives the first Monday 9:00 still ahead. A
        /// run exactly at now is skipped.
        /// </summary>
        private static DateTime NextAt(DateTime start, int stepDays, Func<DateTime, bool> fits)
        {
            var run = start;
            while (run <= DateTime.Now || !fits(run))
                run = run.AddDays(stepDays);
            return run;
        }

        [Fact]
        public void PlanIsCreatedChangedDisabledAndDeleted()
        {
            // Created as the plan editor does: stored with its task and next run.
            var plan = new AutomationSettings
            {
                SettingId = Guid.NewGuid().ToString(),
                CleaningMode = CleaningMode.Express,
                ScheduleIntervalType = ScheduleIntervalType.Weekly,
                ShowNotifications = true,
                ScheduleSettings = new AutomationScheduleSettings { Interval = 1, ActiveWeekdays = { DayOfWeek.Monday }, StartDate = DateTime.Today.AddHours(9) }
            };
            // The template gives "Express - weekly".
            plan.JobName = _service.GenerateJobName(plan.CleaningMode, plan.ScheduleIntervalType);
            var plans = _service.FetchExistingAutomationJobsFromJson();
            // Enabled takes the result of creating the scheduled task.
            plan.Enabled = AutostartHelper.CreateAutostartEntry(null, _store.App, plan, Executable);
            plans.Add(plan);
            _service.SetSettings(plans);

            // The task name is the fixed prefix plus the plan's SettingId, so each plan has a task
            // of its own.
            var task = "WashAndGo_BackgroundCleanup_" + plan.SettingId;
            var stored = Assert.Single(_service.GetSettings());
            Assert.Equal(("Express - weekly", plan.SettingId, true), (stored.JobName, stored.SettingId, stored.Enabled));
            Assert.Equal(plan, stored);
            Assert.Equal((true, NextAt(DateTime.Today.AddHours(9), 1, d => d.DayOfWeek == DayOfWeek.Monday)),
                AutostartHelper.GetAutostartEntryStatusAndNextRun(null, _store.App, task, Executable));

            // Changed: the old task is replaced by one with the new trigger.
            var changed = (AutomationSettings)stored.Clone();
            changed.ScheduleIntervalType = ScheduleIntervalType.Daily;
            // Daily every 2 days from yesterday 9:00 gives tomorrow 9:00, whatever the time now.
            changed.ScheduleSettings = new AutomationScheduleSettings { Interval = 2, StartDate = DateTime.Today.AddDays(-1).AddHours(9) };
            Assert.NotEqual(stored, changed);
            // The task keeps its name, so the old one is deleted before the new trigger is
            // created.
            Assert.True(AutostartHelper.DeleteAutostartEntry(null, _store.App, task, Executable));
            Assert.True(AutostartHelper.CreateAutostartEntry(null, _store.App, changed, Executable));
            _service.UpdateAutomationSetting(changed);
            Assert.Equal(ScheduleIntervalType.Daily, Assert.Single(_service.GetSettings()).ScheduleIntervalType);
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(9), AutostartHelper.GetNextRun(null, _store.App, task, Executable));

            // Disabled: the task goes, the plan stays.
            Assert.True(AutostartHelper.DeleteAutostartEntry(null, _store.App, task, Executable));
            // The plan is kept but marked disabled, after its task was removed.
            changed.Enabled = false;
            _service.UpdateAutomationSetting(changed);
            Assert.False(AutostartHelper.IsAutostartEntryActive(null, _store.App, task, Executable));
            Assert.False(Assert.Single(_service.GetSettings()).Enabled);

            // Deleted.
            var all = _service.GetSettings();
            // The plan is removed by SettingId, and the remaining list is stored.
            all.RemoveAll(s => s.SettingId == changed.SettingId);
            _service.SetSettings(all);
            Assert.Empty(_service.GetSettings());
        }

        [Fact]
        public void OldAutomationJsonIsMigratedToAPlanWithItsOwnTask()
        {
            // The old single-plan file is automation.json, while the current list is
            // automations.json.
            new StorageEndpoint<WashAndGo.Commons.Model.Storage.v1.AutomationSettings>(null, _store.Folder, "automation.json").Write(
                new WashAndGo.Commons.Model.Storage.v1.AutomationSettings
                {
                    ScheduleIntervalType = ScheduleIntervalType.Daily,
                    CleaningMode = CleaningMode.Intensive,
                    ShowNotifications = true,
                    DailySettings = { Interval = 3, Time = new TimeSpan(14, 30, 0) }
                });
            // The old task has no SettingId suffix.
            Assert.True(AutostartHelper.SettingAutostartEntryDaily(null, _store.App, "WashAndGo_BackgroundCleanup", Executable));

            // Fetching migrates the old file into a single plan and stores it.
            var plan = Assert.Single(_service.FetchExistingAutomationJobsFromJson());

            Assert.Equal(("Intensive - daily", CleaningMode.Intensive, true, true), (plan.JobName, plan.CleaningMode, plan.ShowNotifications, plan.Enabled));
            // The old daily time 14:30 becomes today's 14:30 as StartDate, and Interval 3 carries
            // over.
            Assert.Equal((DateTime.Today.AddHours(14.5), (short)3), (plan.ScheduleSettings.StartDate, plan.ScheduleSettings.Interval));
            Assert.Equal(plan, Assert.Single(_service.GetSettings()));
            // The old task goes, and the plan gets a task named with its SettingId.
            Assert.False(AutostartHelper.IsAutostartEntryActive(null, _store.App, "WashAndGo_BackgroundCleanup", Executable));
            Assert.Equal(NextAt(DateTime.Today.AddHours(14.5), 3, d => true),
                AutostartHelper.GetNextRun(null, _store.App, "WashAndGo_BackgroundCleanup_" + plan.SettingId, Executable));
        }
    }
}
