using System;
using System.Globalization;

namespace BusinessSystemExternalControlsLibrary.Converters
{
    /// <summary>A patient's birth date as the short date of the current culture.</summary>
    public class BirthDateConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
                return null;

            return ((DateTime)value).ToShortDateString();
        }
    }
}
