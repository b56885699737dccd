using System;
using System.Collections.Generic;

namespace WashAndGo.Dialog.Schedule
{
    /// <summary>
    /// The timing of the automatic cleaning on a schedule of its own: at Hour:Minute, every
    /// Interval days or weeks.
    /// </summary>
    public abstract class Container
    {
        public enum Types
        {
            Daily,
            Weekly
        }

        public Types Type { get; set; }
        public int Hour { get; set; }
        public int Minute { get; set; }
        public int Interval { get; set; } = 1;
    }

    /// <summary>
    /// Every Interval days, or on every workday.
    /// </summary>
    public class DailyContainer : Container
    {
        public DailyContainer()
        {
            Type = Types.Daily;
        }

        public bool EveryWorkday { get; set; }
    }

    /// <summary>
    /// On the chosen days of the week.
    /// </summary>
    public class WeeklyContainer : Container
    {
        public WeeklyContainer()
        {
            Type = Types.Weekly;
        }

        public List<DayOfWeek> Days { get; set; } = new List<DayOfWeek>();
    }
}
