/*
 * Subtracts the ActualHeight of every TextBlock among the bound values from a total height given
 * as a string parameter. Other values are ignored, and the result may be negative, for example
 * "300" minus 200 and 150 gives -50.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace CommonControlsLibrary.Converters
{
    public class CommentBoxHeightConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var value = 0.0;
            // double.Parse here uses the thread's current culture, not the culture argument.
            var totalHeight = double.Parse((string)parameter);
            foreach (var item in values)
            {
                if (item is TextBlock)
                {
                    value += ((TextBlock)item).ActualHeight;                    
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
