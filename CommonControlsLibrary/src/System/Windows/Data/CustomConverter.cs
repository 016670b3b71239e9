/*
 * Adapts delegates to IValueConverter by forwarding each interface call to the Convert or
 * ConvertBack event. A direction with no handler throws NotImplementedException, so a one-way
 * converter needs only the first constructor argument.
 */
using System;
using System.Globalization;

namespace System.Windows.Data
{
    public class CustomConverter : IValueConverter
    {

        public event ConvertHandler Convert;

        public event ConvertHandler ConvertBack;

        public CustomConverter()
        {

        }

        public CustomConverter(ConvertHandler convertHandler) : this(convertHandler, null)
        {

        }

        /// <summary>
        /// Null handlers are skipped, leaving that event empty so its direction throws.
        /// </summary>
        public CustomConverter(ConvertHandler convertHandler, ConvertHandler convertBackHandler)
        {
            if (convertHandler != null){
                Convert += convertHandler;
            }

            if (convertBackHandler != null){
                ConvertBack += convertBackHandler;
            }
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Convert == null)
            {
                throw new NotImplementedException();
            }
            // If several handlers are attached, all of them run and only the last one's return
            // value is used.
            return this.Convert(value, targetType, parameter, culture);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (this.ConvertBack == null)
            {
                throw new NotImplementedException();
            }
            return ConvertBack(value, targetType, parameter, culture);
        }
    }
}
