/*
 * Turns a control's length into a corner radius of half that length, so a control 40 units high
 * gets radius 20 and fully rounded ends. A CornerRadiusPosition parameter limits the rounding to
 * one side.
 */
using WashAndGo.Commons.Model.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WashAndGo.Commons.View.Converters
{
    [ValueConversion(typeof(double), typeof(CornerRadius))]
    public class ControlLengthToCircularCornerRadiusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, unset or NaN lengths give square corners; any other value must be a boxed
            // double or the cast throws.
            if (value == null || value == DependencyProperty.UnsetValue || double.IsNaN((double) value))
            {
                return new CornerRadius(0);
            }
            
            if (parameter is CornerRadiusPosition cornerRadiusPosition)
            {
                switch (cornerRadiusPosition)
                {
                    case CornerRadiusPosition.Left:
                        // CornerRadius takes top-left, top-right, bottom-right, bottom-left, so
                        // Left rounds the two left corners and Right the two right ones.
                        return new CornerRadius((double) value / 2, 0, 0, (double) value / 2);
                    case CornerRadiusPosition.Right:
                        return new CornerRadius(0, (double) value / 2, (double) value / 2, 0);
                    default:
                        return new CornerRadius((double) value / 2);
                }
            }
            return new CornerRadius((double) value / 2);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
