/*
 * Returns the parameter height minus the ActualHeight of each bound StackPanel or UserControl; for
 * example, 500 minus 120 and 80 gives 300. Other values add nothing.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace CommonControlsLibrary.Converters
{
    public class HeightConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double value = 0;
            // The parameter must already be a boxed double; a plain XAML string parameter makes
            // this cast throw InvalidCastException.
            var totalHeight = (double)parameter;
            foreach (var item in values)
            {
                if (item is StackPanel)
                {
                    value += ((StackPanel)item).ActualHeight;
                }
                if (item is UserControl)
                {
                    value += ((UserControl)item).ActualHeight;
                }
                
            }
            return totalHeight - value;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
