// Stand-in for the old Task Scheduler API (namespace TaskScheduler), which no registry here serves: the triggers
// of a scheduled task, as data. The Windows Task Scheduler is not here; AbScheduler's stand-in keeps them in its file.
using System;
using System.Runtime.Serialization;

namespace TaskScheduler
{
    /// <summary>
    /// The days of a weekly trigger, numbered as the Task Scheduler numbers them.
    /// </summary>
    [Flags]
    public enum DaysOfTheWeek : short
    {
        Sunday = 0x1,
        Monday = 0x2,
        Tuesday = 0x4,
        Wednesday = 0x8,
        Thursday = 0x10,
        Friday = 0x20,
        Saturday = 0x40
    }

    /// <summary>
    /// When a task runs.
    /// </summary>
    [DataContract]
    [KnownType(typeof(OnIdleTrigger))]
    [KnownType(typeof(DailyTrigger))]
    [KnownType(typeof(WeeklyTrigger))]
    public abstract class Trigger
    {
    }

    /// <summary>
    /// Runs the task when the computer is idle.
    /// </summary>
    [DataContract]
    public class OnIdleTrigger : Trigger
    {
    }

    /// <summary>
    /// Runs the task at hour:minutes every daysInterval days.
    /// </summary>
    [DataContract]
    public class DailyTrigger : Trigger
    {
        public DailyTrigger(short hour, short minutes, short daysInterval)
        {
            StartHour = hour;
            StartMinute = minutes;
            DaysInterval = daysInterval;
        }

        [DataMember] public short StartHour { get; private set; }
        [DataMember] public short StartMinute { get; private set; }
        [DataMember] public short DaysInterval { get; private set; }
    }

    /// <summary>
    /// Runs the task at hour:minutes on the given days of every weeksInterval-th week.
    /// </summary>
    [DataContract]
    public class WeeklyTrigger : Trigger
    {
        public WeeklyTrigger(short hour, short minutes, DaysOfTheWeek daysOfTheWeek, short weeksInterval = 1)
        {
            StartHour = hour;
            StartMinute = minutes;
            WeekDays = daysOfTheWeek;
            WeeksInterval = weeksInterval;
        }

        [DataMember] public short StartHour { get; private set; }
        [DataMember] public short StartMinute { get; private set; }
        [DataMember] public DaysOfTheWeek WeekDays { get; private set; }
        [DataMember] public short WeeksInterval { get; private set; }
    }
}
