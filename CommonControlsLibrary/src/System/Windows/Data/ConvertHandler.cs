using System.Globalization;

namespace System.Windows.Data
{
    /// <summary>
    /// One direction of a CustomConverter: the arguments of IValueConverter.Convert/ConvertBack.
    /// </summary>
    public delegate object ConvertHandler(object value, Type targetType, object parameter, CultureInfo culture);
}
