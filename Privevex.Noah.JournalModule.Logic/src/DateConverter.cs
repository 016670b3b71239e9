/*
 * Formats a bound DateTime as its short date string for WPF bindings, logging entry, exit and any
 * failure through log4net.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using log4net;

namespace Privevex.Noah.JournalModule.Logic
{
	[ValueConversion(typeof(DateTime), typeof(String))]
	public class DateConverter : IValueConverter
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(DateConverter));

		public Object Convert(Object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (log.IsDebugEnabled) log.DebugFormat("{0} ENTER", System.Reflection.MethodBase.GetCurrentMethod().Name);
			try
			{		
				// Unboxing fails for null or non-DateTime values; the catch logs that as fatal and
				// rethrows, so the binding still sees the error.
				DateTime d = (DateTime)value;
				return d.ToShortDateString();
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled) log.DebugFormat("{0} EXIT", System.Reflection.MethodBase.GetCurrentMethod().Name);
			}
		}
		
		public Object ConvertBack(Object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
