using WashAndGo.Dialog.Schedule;
using WashAndGo.Model.Settings;

namespace WashAndGo.Model.ValueObject.Settings
{
    /// <summary>
    /// One choice in the list of automatic cleaning modes.
    /// </summary>
    public class AutomatisationValueObject
    {
        public AutoClean AutoCleanId { get; set; }

        public string ShortDescription { get; set; }
    }

    /// <summary>
    /// A choice with a longer text; IsRecommend marks the suggested one.
    /// </summary>
    public class AutomatisationWithDescriptionValueObject : AutomatisationValueObject
    {
        public string Description { get; set; }

        public bool IsRecommend { get; set; }
    }

    /// <summary>
    /// A choice that runs on a schedule of its own.
    /// </summary>
    public class AutomatisationScheduleValueObject : AutomatisationWithDescriptionValueObject
    {
    }

    /// <summary>
    /// A choice that runs every day, at the time of its schedule.
    /// </summary>
    public class AutomatisationDailyValueObject : AutomatisationScheduleValueObject
    {
        public DailyContainer Schedule { get; set; }
    }

    /// <summary>
    /// A choice that runs on the weekdays of its schedule.
    /// </summary>
    public class AutomatisationWeeklyValueObject : AutomatisationScheduleValueObject
    {
        public WeeklyContainer Schedule { get; set; }
    }
}
