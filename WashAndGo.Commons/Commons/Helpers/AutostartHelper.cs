/*
 * Creates, queries, replaces and removes task-scheduler autostart entries through
 * AutostartEntryFactory, and turns AutomationSettings schedules into scheduler triggers. Every
 * public method builds an entry for a name and path and then reads or changes it inside a try
 * block. Any exception is logged through the optional log and turned into null or false instead of
 * being thrown. Schedule-based entries go through CreateTriggers, which uses GetWeekDays and
 * GetMonthsFromInterval to turn the settings' day and month choices into flag values.
 */
using AbAutostartManager;
using AbAutostartManager.Enum;
using AbAutostartManager.Interface;
using AbAutostartManager.Model.TimeTriggers;
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using System;
using System.Collections.Generic;
using WashAndGo.Commons.Model.Storage.v2;

namespace WashAndGo.Commons.Helpers
{
    public static class AutostartHelper
    {

        /// <summary>
        /// Returns null when the entry cannot be read, so callers can tell a failed check apart
        /// from a disabled entry.
        /// </summary>
        public static bool? IsAutostartEntryActive(IAbLog log, AppInformation appInformation, string entryName, string path)
        {
            try
            {
                var entry = AutostartEntryFactory.GetAutostartTaskSchedulerEntry(appInformation, entryName, path);

                return (entry.IsAutostartEnabled);
            }
            catch (Exception ex)
            {
                log?.Error("Error while checking autostart entry for " + entryName + ", " + path, ex);
            }

            return null;
        }

        public static DateTime? GetNextRun(IAbLog log, AppInformation appInformation, string entryName, string path)
        {
            try
            {
                var entry = AutostartEntryFactory.GetAutostartTaskSchedulerEntry(appInformation, entryName, path);

                return entry.GetNextRun();
            }
            catch (Exception ex)
            {
                log?.Error("Error while checking next run date for " + entryName + ", " + path, ex);
            }

            return null;
        }

        /// <summary>
        /// Builds the entry once and reads both values from it; any failure gives (null, null)
        /// rather than a partial result.
        /// </summary>
        public static (bool? isEnabled, DateTime? nextRun) GetAutostartEntryStatusAndNextRun(IAbLog log, AppInformation appInformation, string entryName, string path)
        {
            try
            {
                var entry = AutostartEntryFactory.GetAutostartTaskSchedulerEntry(appInformation, entryName, path);

                return (entry.IsAutostartEnabled, entry.GetNextRun());
            }
            catch (Exception ex)
            {
                log?.Error("Error while checking autostart details for " + entryName + ", " + path, ex);
            }

            return (null, null);
        }

        /// <summary>
        /// The entry name and the -jobId argument both come from SettingId, so each automation
        /// setting maps to its own scheduler entry; for SettingId 7 they become
        /// "WashAndGo_BackgroundCleanup_7" and "-jobId:7".
        /// </summary>
        public static bool CreateAutostartEntry(IAbLog log, AppInformation appInformation, AutomationSettings automationSettings, string path)
        {
            string entryName = "WashAndGo_BackgroundCleanup_" + automationSettings.SettingId;
            string arguments = "-jobId:" + automationSettings.SettingId;

            try
            {
                // Runs inside the try block, so an unsupported monthly interval thrown by
                // GetMonthsFromInterval is logged and the method returns false.
                CreateTriggers(automationSettings, out var startTrigger, out var timeTrigger);

                // Passes true in the argument position where
                // SettingAutostartEntryByScheduleIntervalSetting passes startWithAdminRights.
                var entry = AutostartEntryFactory.GetAutostartTaskSchedulerEntry(appInformation, entryName, path, arguments, null, null, startTrigger, false, true, null, timeTrigger);

                // An entry that is already enabled is kept as it is and counts as success, so its
                // triggers are not updated from the current settings here.
                if (entry.IsAutostartEnabled)
                    return true;

                entry.CreateEntry();
                return true;
            }
            catch (Exception ex)
            {
                log?.Error("Error while creating autostart entry for " + entryName + ", " + path, ex);
            }

            return false;
        }

        public static bool SettingAutostartEntryDaily(IAbLog log, AppInformation appInformation, string entryName, string path)
        {
            try
            {
                // Uses a fixed start time at midnight with an interval of 1 and a Daily start
                // trigger, so the task runs every day whatever the stored settings say.
                var entry = AutostartEntryFactory.GetAutostartTaskSchedulerEntry(appInformation, entryName, path, null, null, null, StartTrigger.Daily, false, false, null, new DailyTimeTrigger(new DateTime(2000, 02, 02, 00, 00, 00), 1, true));

                // Deleting before creating replaces any existing entry of this name, so repeated
                // calls leave one entry with the new triggers.
                entry.DeleteEntry();
                entry.CreateEntry();

                return true;
            }
            catch (Exception ex)
            {
                log?.Error("Error while creating autostart entry for " + entryName + ", " + path, ex);
            }

            return false;
        }

        public static bool SettingAutostartEntryByScheduleIntervalSetting(IAbLog log, AppInformation appInformation, string entryName, string path, AutomationSettings automationSettings, bool startWithAdminRights = false)
        {
            try
            {
                // A null ScheduleSettings, or an interval GetMonthsFromInterval rejects, throws
                // here and ends in the catch, which logs it and returns false.
                CreateTriggers(automationSettings, out var startTrigger, out var timeTrigger);

                var entry = AutostartEntryFactory.GetAutostartTaskSchedulerEntry(appInformation, entryName, path, null, null, null, startTrigger, false, startWithAdminRights, null, timeTrigger);

                // Delete then create, as in SettingAutostartEntryDaily, so a changed schedule or
                // admin-rights choice replaces the old entry.
                entry.DeleteEntry();
                entry.CreateEntry();

                return true;
            }
            catch (Exception ex)
            {
                log?.Error("Error while creating autostart entry for " + entryName + ", " + path, ex);
            }

            return false;
        }

        public static bool DeleteAutostartEntry(IAbLog log, AppInformation appInformation, string entryName, string path)
        {
            try
            {
                var entry = AutostartEntryFactory.GetAutostartTaskSchedulerEntry(appInformation, entryName, path);

                // A null entry from the factory is treated as nothing removed and returns false.
                if (entry != null)
                {
                    entry.DeleteEntry();
                    return true;
                }
            }
            catch (Exception ex)
            {
                log?.Error("Error while removing autostart entry for " + entryName + ", " + path, ex);
            }

            return false;
        }

        /// <summary>
        /// Combines the chosen days into one WeekDay flag value; an empty list gives 0, and a
        /// repeated day changes nothing because OR is idempotent.
        /// </summary>
        private static WeekDay GetWeekDays(List<DayOfWeek> dayOfWeeks)
        {
            WeekDay result = 0;

            foreach (var day in dayOfWeeks)
            {
                switch (day)
                {
                    case DayOfWeek.Sunday:
                        result |= WeekDay.Sunday;
                        break;
                    case DayOfWeek.Monday:
                        result |= WeekDay.Monday;
                        break;
                    case DayOfWeek.Tuesday:
                        result |= WeekDay.Tuesday;
                        break;
                    case DayOfWeek.Wednesday:
                        result |= WeekDay.Wednesday;
                        break;
                    case DayOfWeek.Thursday:
                        result |= WeekDay.Thursday;
                        break;
                    case DayOfWeek.Friday:
                        result |= WeekDay.Friday;
                        break;
                    case DayOfWeek.Saturday:
                        result |= WeekDay.Saturday;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the set of months a monthly schedule runs in, stepping from the start month by
        /// the interval and wrapping past December. Only 1, 2, 3, 4, 6 and 12 are accepted, the
        /// divisors of 12, so the steps land back on the start month after one year. For example,
        /// start month 11 with interval 3 visits 11, 2, 5 and 8, then stops at 11 again. Any other
        /// interval throws ArgumentException.
        /// </summary>
        private static Month GetMonthsFromInterval(DateTime startDate, int interval)
        {
            // With 12 the only month is the start month itself, so no loop is needed.
            if (interval == 12)
                return GetMonthFromMonthNumber(startDate.Month);
            else if (interval == 1 || interval == 2 || interval == 3 || interval == 4 || interval == 6)
            {
                Month months = 0;

                int month = startDate.Month;

                do
                {
                    months |= GetMonthFromMonthNumber(month);
                    month += interval;

                    // Wraps month numbers into 1..12, e.g. 11 + 3 = 14 becomes 2.
                    if (month > 12)
                        month -= 12;

                } while (month != startDate.Month);

                return months;
            }
            else
                throw new ArgumentException(string.Format("Invalid monthly interval {0}", interval), nameof(interval));
        }

        /// <summary>
        /// Maps month number n to the flag 1 &lt;&lt; (n - 1), e.g. 1 becomes 1 and 3 becomes 4,
        /// treating Month as one bit per month starting at the lowest bit; numbers outside 1..12
        /// give values that match no month.
        /// </summary>
        private static Month GetMonthFromMonthNumber(int monthNumber)
        {
            return (Month)(1 << (monthNumber - 1));
        }

        /// <summary>
        /// Turns the settings' interval type into a scheduler start trigger and an optional time
        /// trigger. Daily, Weekly and Monthly all use StartTrigger.Daily, and the time trigger
        /// holds the real pattern. Any other type falls back to a logon trigger with no time
        /// trigger.
        /// </summary>
        private static void CreateTriggers(AutomationSettings automationSettings, out StartTrigger startTrigger, out ITimeTrigger timeTrigger)
        {
            startTrigger = StartTrigger.Logon;
            timeTrigger = null;

            switch (automationSettings.ScheduleIntervalType)
            {
                case Model.Enums.ScheduleIntervalType.Daily:
                    startTrigger = StartTrigger.Daily;
                    timeTrigger = new DailyTimeTrigger(automationSettings.ScheduleSettings.StartDate, automationSettings.ScheduleSettings.Interval, true);
                    break;
                case Model.Enums.ScheduleIntervalType.Weekly:
                    // Weekly runs repeat every Interval weeks on the days that GetWeekDays folds
                    // into one flag value.
                    timeTrigger = new WeeklyTimeTrigger(automationSettings.ScheduleSettings.StartDate, automationSettings.ScheduleSettings.Interval, GetWeekDays(automationSettings.ScheduleSettings.ActiveWeekdays), true);
                    startTrigger = StartTrigger.Daily;
                    break;
                case Model.Enums.ScheduleIntervalType.Monthly:
                    // Monthly runs fire on one day of the month only, given as a single-element
                    // set, in the months that GetMonthsFromInterval picks from the start date and
                    // interval.
                    timeTrigger = new MonthlyTimeTrigger(automationSettings.ScheduleSettings.StartDate, GetMonthsFromInterval(automationSettings.ScheduleSettings.StartDate, automationSettings.ScheduleSettings.Interval), new HashSet<int>() { automationSettings.ScheduleSettings.DayOfTheMonth }, false, true);
                    startTrigger = StartTrigger.Daily;
                    break;
                default:
                    startTrigger = StartTrigger.Logon;
                    break;
            }
        }
    }
}
