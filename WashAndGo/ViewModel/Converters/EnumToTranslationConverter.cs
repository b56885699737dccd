/*
 * Turns an enum value into a translated display string for one-way WPF bindings. The binding's
 * ConverterParameter names the enum type. Each case casts the value to that type and builds a
 * translation key from the value's name. A null value or parameter, or an unknown parameter, gives
 * an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using AbDefault;
using Shredder;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Model.Enums;

namespace WashAndGo.ViewModel.Converters
{
    [ValueConversion(typeof(object), typeof(string))]
    public class EnumToTranslationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning an empty string rather than null lets a bound text show nothing without a
            // binding error.
            if (value == null || parameter == null)
            {
                return "";
            }

            string param = parameter.ToString();
            if (param.Equals("CleaningMode"))
            {
                // The cast throws InvalidCastException if the boxed value is not of the enum type
                // named by the parameter, so the parameter must match the bound property's type.
                var v = (CleaningMode)value;
                // Interpolating an enum gives its member name, so an undefined numeric value gives
                // a key ending in a number.
                return AbstractApplication.Language.GetTranslation($"WashAndGo.Settings.Automation.CleaningMode.{v}");
            }
            if (param.Equals("ReportFileType"))
            {
                var v = (ReportFileType)value;
                return AbstractApplication.Language.GetTranslation($"WashAndGo.Settings.Backup.ReportFileType.{v}");
            }
            if (param.Equals("MaxBackupSize"))
            {
                var v = (MaxBackupSize)value;
                return AbstractApplication.Language.GetTranslation($"WashAndGo.Settings.Backup.MaxBackupSize.{v}");
            }
            if (param.Equals("KeepFileTime"))
            {
                var v = (KeepFileTime)value;
                return AbstractApplication.Language.GetTranslation($"WashAndGo.Settings.Backup.KeepFileTime.{v}");
            }
            if (param.Equals("ExternalApplicationPolicy"))
            {
                var v = (ExternalApplicationPolicy)value;
                return AbstractApplication.Language.GetTranslation($"WashAndGo.Settings.General.ExternalApps.{v}");
            }
            if (param.Equals("DeleteMethods"))
            {
                var v = (Shredder.Shredder.DeleteMethods)value;
                return AbstractApplication.Language.GetTranslation($"WashAndGo.DeleteMethods.{v}");
            }
            // Same enum as DeleteMethods, but with ".Desc" added to the key, so one value can be
            // bound to both a name and a description.
            if (param.Equals("DeleteMethodsDesc"))
            {
                var v = (Shredder.Shredder.DeleteMethods)value;
                return AbstractApplication.Language.GetTranslation($"WashAndGo.DeleteMethods.{v}.Desc");
            }
            if (param.Equals("DayOfWeek"))
            {
                var v = (DayOfWeek)value;
                return AbstractApplication.Language.GetTranslation($"WashAndGo.Automation.WeeklyClean.{v}");
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way use is possible, since any binding that writes back throws here.
            throw new NotImplementedException();
        }
    }
}
