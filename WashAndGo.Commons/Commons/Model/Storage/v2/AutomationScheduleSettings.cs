using System;
using System.Collections.Generic;

namespace WashAndGo.Commons.Model.Storage.v2
{
    /// <summary>
    /// Interval 1 and an empty weekday list also fill keys missing from the JSON.
    /// </summary>
    public class AutomationScheduleSettings
    {
        public DateTime StartDate { get; set; }
        public short Interval { get; set; } = 1;
        public List<DayOfWeek> ActiveWeekdays { get; set; } = new List<DayOfWeek>();
        public short DayOfTheMonth { get; set; }
    }
}
