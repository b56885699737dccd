/*
 * Builds a comma-separated summary of the active weekdays from a list of WeekDayViewModel items,
 * using each day's short translated name. If no day is active, the translated "NoDaySelected" text
 * is shown instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;
using AbDefault;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo.ViewModel.Converters
{
    [ValueConversion(typeof(IEnumerable<WeekDayViewModel>), typeof(string))]
    public class WeekDaySummaryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "";
            // The value must be an actual List, not just any IEnumerable; another collection type
            // throws InvalidCastException here.
            List<WeekDayViewModel> list = (List<WeekDayViewModel>)value;
            var result = new StringBuilder();
            foreach (var weekDay in list.Where(x => x.IsActive))
            {
                // The comma goes before every name except the first. For Monday and Wednesday
                // active, the result is the short Monday text, then a comma, then the short
                // Wednesday text, in list order.
                if (result.Length > 0)
                    result.Append(',');
                result.Append(AbstractApplication.Language.GetTranslation(
                    $"WashAndGo.Automation.WeeklyClean.{weekDay.DayOfWeek}.Short"));
            }

            // An empty list and a list with no active day both end up here.
            if (result.Length == 0)
            {
                return AbstractApplication.Language.GetTranslation(
                    $"WashAndGo.Automation.WeeklyClean.NoDaySelected");
            }

            return result.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
