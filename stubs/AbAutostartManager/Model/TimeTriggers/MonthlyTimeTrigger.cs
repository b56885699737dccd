// Stand-in for the maker's AbAutostartManager library (not in this tree): runs on some days of some months.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using AbAutostartManager.Enum;
using AbAutostartManager.Interface;

namespace AbAutostartManager.Model.TimeTriggers
{
    [DataContract]
    public class MonthlyTimeTrigger : ITimeTrigger
    {
        [DataMember] public DateTime Start { get; set; }
        [DataMember] public Month Months { get; set; }
        [DataMember] public HashSet<int> DaysOfMonth { get; set; }
        [DataMember] public bool RunOnLastDayOfMonth { get; set; }
        [DataMember] public bool Enabled { get; set; }

        public MonthlyTimeTrigger(DateTime start, Month months, HashSet<int> daysOfMonth, bool runOnLastDayOfMonth, bool enabled)
        {
            Start = start;
            Months = months;
            DaysOfMonth = daysOfMonth;
            RunOnLastDayOfMonth = runOnLastDayOfMonth;
            Enabled = enabled;
        }

        public DateTime? GetNextRun(DateTime after)
        {
            if (!Enabled || Months == 0)
                return null;

            var day = Start.Date > after.Date ? Start.Date : after.Date;
            for (var i = 0; i <= 400; i++, day = day.AddDays(1))
            {
                var run = day + Start.TimeOfDay;
                var lastDay = day.Day == DateTime.DaysInMonth(day.Year, day.Month);
                if (run > after && run >= Start && Months.HasFlag((Month)(1 << (day.Month - 1)))
                    && ((DaysOfMonth != null && DaysOfMonth.Contains(day.Day)) || (RunOnLastDayOfMonth && lastDay)))
                    return run;
            }
            return null;
        }
    }
}
