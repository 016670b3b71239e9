using System;
using System.Globalization;
using System.Windows.Data;

namespace BusinessSystemExternalControlsLibrary.Converters
{
    /// <summary>A patient's birth date as the short date of the current culture.</summary>
    [ValueConversion(typeof(DateTime), typeof(String))]
    public class BirthDateConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
                return null;

            return ((DateTime)value).ToShortDateString();
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
