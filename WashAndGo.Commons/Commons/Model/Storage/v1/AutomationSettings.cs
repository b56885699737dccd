using System;
using System.Collections.Generic;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Commons.Model.Enums;

namespace WashAndGo.Commons.Model.Storage.v1
{
    /// <summary>
    /// The single automatic cleaning of older versions, kept in automation.json.
    /// </summary>
    public class AutomationSettings
    {
        public ScheduleIntervalType ScheduleIntervalType { get; set; }
        /// <summary>
        /// Express also applies when the JSON has no CleaningMode key, since missing keys keep
        /// these defaults.
        /// </summary>
        public CleaningMode CleaningMode { get; set; } = CleaningMode.Express;
        public bool ShowNotifications { get; set; }
        public IntervalSettings DailySettings { get; set; } = new IntervalSettings();
        public IntervalSettings WeeklySettings { get; set; } = new IntervalSettings();
    }

    /// <summary>
    /// Interval starts at 1 and ActiveWeekdays empty, so a file without these keys keeps them.
    /// </summary>
    public class IntervalSettings
    {
        public short Interval { get; set; } = 1;
        public List<DayOfWeek> ActiveWeekdays { get; set; } = new List<DayOfWeek>();
        public TimeSpan Time { get; set; }
    }
}
