/*
 * Maps a severity value to a relative icon path for a WPF binding. Critical, Severe and Info each
 * get a png path and None gets an empty string. Negative or undefined values give null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using NoahSystemCS_SharedLib;

namespace NoahMessagePlugin.View.Converters
{
    public class SeverityEnumToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // A null value, or a boxed type other than int or an int-based enum, throws here
            // instead of returning null.
            int val = (int)value;
            if (val < 0)
            {
                return null;
            }
            // A defined member not listed in the switch falls through it and returns an empty
            // string, as None does.
            if (!Enum.IsDefined(typeof(NoahMessageSeverityEnum), val))
            {
                return null;
            }
            string convertedValue = string.Empty;
            NoahMessageSeverityEnum completeEnum = (NoahMessageSeverityEnum)val;
            switch (completeEnum)
            {
                case NoahMessageSeverityEnum.Critical:
                    convertedValue = "Icons/critical_or_fatal_small.png";
                    break;
                case NoahMessageSeverityEnum.Severe:
                    convertedValue = "Icons/severe_or_warning.png";
                    break;
                case NoahMessageSeverityEnum.Info:
                    convertedValue = "Icons/info.png";
                    break;
                case NoahMessageSeverityEnum.None:
                    convertedValue = "";
                    break;
            }
            return convertedValue;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Converting back gives a new empty object, never a severity.
            return new object();
        }
    }
}
