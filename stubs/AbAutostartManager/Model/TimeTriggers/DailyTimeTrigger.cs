// Stand-in for the maker's AbAutostartManager library (not in this tree): runs every few days from a start.
using System;
using System.Runtime.Serialization;
using AbAutostartManager.Interface;

namespace AbAutostartManager.Model.TimeTriggers
{
    [DataContract]
    public class DailyTimeTrigger : ITimeTrigger
    {
        [DataMember] public DateTime Start { get; set; }
        [DataMember] public int DaysInterval { get; set; }
        [DataMember] public bool Enabled { get; set; }

        public DailyTimeTrigger(DateTime start, int daysInterval, bool enabled)
        {
            Start = start;
            DaysInterval = daysInterval;
            Enabled = enabled;
        }

        public DateTime? GetNextRun(DateTime after)
        {
            if (!Enabled || DaysInterval < 1)
                return null;
            if (Start > after)
                return Start;

            var run = Start.AddDays((int)((after - Start).TotalDays / DaysInterval) * DaysInterval);
            while (run <= after)
                run = run.AddDays(DaysInterval);
            return run;
        }
    }
}
