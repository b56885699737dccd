// Stand-in for the maker's AbAutostartManager library (not in this tree): runs on some weekdays of every few weeks.
using System;
using System.Runtime.Serialization;
using AbAutostartManager.Enum;
using AbAutostartManager.Interface;

namespace AbAutostartManager.Model.TimeTriggers
{
    [DataContract]
    public class WeeklyTimeTrigger : ITimeTrigger
    {
        [DataMember] public DateTime Start { get; set; }
        [DataMember] public int WeeksInterval { get; set; }
        [DataMember] public WeekDay Days { get; set; }
        [DataMember] public bool Enabled { get; set; }

        public WeeklyTimeTrigger(DateTime start, int weeksInterval, WeekDay days, bool enabled)
        {
            Start = start;
            WeeksInterval = weeksInterval;
            Days = days;
            Enabled = enabled;
        }

        /// <summary>
        /// Weeks are counted from the start day: week 0 runs, then every WeeksInterval-th week.
        /// </summary>
        public DateTime? GetNextRun(DateTime after)
        {
            if (!Enabled || WeeksInterval < 1 || Days == 0)
                return null;

            var day = Start.Date > after.Date ? Start.Date : after.Date;
            for (var i = 0; i <= 14 * WeeksInterval; i++, day = day.AddDays(1))
            {
                var run = day + Start.TimeOfDay;
                var week = (day - Start.Date).Days / 7;
                if (run > after && run >= Start && week % WeeksInterval == 0 && Days.HasFlag((WeekDay)(1 << (int)day.DayOfWeek)))
                    return run;
            }
            return null;
        }
    }
}
