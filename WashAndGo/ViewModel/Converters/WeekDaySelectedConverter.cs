using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace WashAndGo.ViewModel.Converters
{
    /// <summary>
    /// True when the day given as the converter parameter is in the bound list of days.
    /// </summary>
    [ValueConversion(typeof(List<DayOfWeek>), typeof(bool))]
    public class WeekDaySelectedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is List<DayOfWeek> days && parameter is DayOfWeek day && days.Contains(day);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
