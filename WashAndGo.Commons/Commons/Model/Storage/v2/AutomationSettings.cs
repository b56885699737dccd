using System;
using System.Linq;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Commons.Model.Enums;

namespace WashAndGo.Commons.Model.Storage.v2
{
    /// <summary>
    /// One cleaning plan. Two plans are equal when they clean and run alike, whatever their id,
    /// name and state.
    /// </summary>
    public class AutomationSettings : ICloneable
    {
        public string SettingId { get; set; }
        public string JobName { get; set; }
        public bool Enabled { get; set; }
        public bool ShowNotifications { get; set; }
        public CleaningMode CleaningMode { get; set; } = CleaningMode.Express;
        public ScheduleIntervalType ScheduleIntervalType { get; set; }
        public AutomationScheduleSettings ScheduleSettings { get; set; } = new AutomationScheduleSettings();

        public object Clone()
        {
            // MemberwiseClone would share ScheduleSettings, so it is replaced below by a copy with
            // its own weekday list.
            var clone = (AutomationSettings)MemberwiseClone();
            if (ScheduleSettings != null)
            {
                clone.ScheduleSettings = new AutomationScheduleSettings
                {
                    StartDate = ScheduleSettings.StartDate,
                    Interval = ScheduleSettings.Interval,
                    ActiveWeekdays = ScheduleSettings.ActiveWeekdays?.ToList(),
                    DayOfTheMonth = ScheduleSettings.DayOfTheMonth
                };
            }
            return clone;
        }

        public override bool Equals(object obj)
        {
            return obj is AutomationSettings other
                   && ShowNotifications == other.ShowNotifications
                   && CleaningMode == other.CleaningMode
                   && ScheduleIntervalType == other.ScheduleIntervalType
                   && ScheduleEquals(ScheduleSettings, other.ScheduleSettings);
        }

        public override int GetHashCode()
        {
            // Uses only fields that Equals compares, so equal plans hash alike. For example, mode
            // 1 with Weekly (2) gives 1 ^ 32 = 33.
            return (int)CleaningMode ^ ((int)ScheduleIntervalType << 4);
        }

        private static bool ScheduleEquals(AutomationScheduleSettings a, AutomationScheduleSettings b)
        {
            // Two null schedules are equal, while a null one never equals a set one.
            if (a == null || b == null)
            {
                return a == b;
            }
            // Weekday order counts: Monday, Friday differs from Friday, Monday. A null list equals
            // an empty one.
            return a.StartDate == b.StartDate
                   && a.Interval == b.Interval
                   && a.DayOfTheMonth == b.DayOfTheMonth
                   && (a.ActiveWeekdays ?? Enumerable.Empty<DayOfWeek>()).SequenceEqual(b.ActiveWeekdays ?? Enumerable.Empty<DayOfWeek>());
        }
    }
}
