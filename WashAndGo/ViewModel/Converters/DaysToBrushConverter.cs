/*
 * Maps a day count to a reminder brush looked up by key, from green for recent counts to red for
 * old ones.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WashAndGo.ViewModel.Converters
{
    [ValueConversion(typeof(int), typeof(System.Windows.Media.Brush))]
    public class DaysToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A fresh element has no parent, so FindResource falls back to the application's
            // resources; a missing key throws.
            FrameworkElement fe = new FrameworkElement();
            // Examples: 5 or any negative value gives Green, 15 gives Orange, 25 gives LightRed,
            // and 30 or more gives Red.
            int days = (int)value;
            if (days < 10)
            {
                return fe.FindResource("Dashboard.Reminder.Green");
            }

            if (days < 20)
            {
                return fe.FindResource("Dashboard.Reminder.Orange");
            }

            if (days < 30)
            {
                return fe.FindResource("Dashboard.Reminder.LightRed");
            }

            return fe.FindResource("Dashboard.Reminder.Red");
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((Visibility) value) == Visibility.Visible;
        }
    }
}
