/*
 * Turns a numeric message severity into a pack URI string for an icon image, for use in one-way
 * WPF bindings. Negative, undefined or non-integer values give null instead.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using NoahSystemCS_SharedLib;

namespace CommonControlsLibrary.Converters
{
	public class SeverityEnumToIconConverter : IValueConverter
	{
		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			try {
				// Unboxing throws unless value holds an int-compatible boxed value. Null or other
				// types land in the catch below, get logged, and return null.
				int valueAsInt = (int)value;
				if (valueAsInt < 0) {
					return null;
				}
				
				// Numbers outside the enum are rejected here, so the switch only ever sees defined
				// severities.
				if(!Enum.IsDefined(typeof(NoahMessageSeverityEnum),valueAsInt))
					return null;
				
				// Stays empty for None and for any defined severity without a case below. So those
				// get an empty string, not null.
				string iconURI = string.Empty;
				NoahMessageSeverityEnum severity = (NoahMessageSeverityEnum)valueAsInt;
				switch (severity) {
					case NoahMessageSeverityEnum.Critical:
						iconURI ="pack://application:,,,/BusinessSystemExternalControlsLibrary, Version=2.0.0.0, Culture=neutral, PublicKeyToken=53d06f3c4ff49355;Component/Icons/critical_or_fatal_small.png";
						break;
					case NoahMessageSeverityEnum.Severe:
						iconURI ="pack://application:,,,/BusinessSystemExternalControlsLibrary, Version=2.0.0.0, Culture=neutral, PublicKeyToken=53d06f3c4ff49355;Component/Icons/severe_or_warning.png";
						break;
					case NoahMessageSeverityEnum.Info:
						iconURI ="pack://application:,,,/BusinessSystemExternalControlsLibrary, Version=2.0.0.0, Culture=neutral, PublicKeyToken=53d06f3c4ff49355;Component/Icons/info.png";
						break;
					case NoahMessageSeverityEnum.None:
						iconURI ="";
						break;
				}
				
				return iconURI;
			} catch (Exception exc) {
				log4net.LogManager.GetLogger("*").Error("CommonControlsLibrary.Converters.SeverityEnumToIconConverter.Convert() " + exc);
			}
			
			return null;
		}

		/// <summary>
		/// Reverse conversion is unsupported, so bindings using this converter must not write back.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
		#endregion

	}
}
