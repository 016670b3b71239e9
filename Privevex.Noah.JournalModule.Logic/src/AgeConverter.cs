namespace Privevex.Noah.JournalModule.Logic
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using log4net;
    using System.Reflection;

    /// <summary>
    /// Converter to convert a birth date to an age in years
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class AgeConverter : IValueConverter
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>Converts a value. </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {   
            int year;
            try
            {
                if (log.IsDebugEnabled) log.DebugFormat("AgeConverter - Convert({0}) , {1}", MethodBase.GetCurrentMethod().Name);
                DateTime hah = DateTime.Now;
                try
                {                    
                    long ticks = hah.Ticks;
                    DateTime age = new DateTime(ticks - ((DateTime)value).Ticks);
                    year = age.Year - 1;
                }
                catch
                {
                    year = -1;
                }
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat("AgeConverter - Convert(), {0}", MethodBase.GetCurrentMethod().Name);
            }
            if (year <= -1) return string.Empty;
            return year.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
