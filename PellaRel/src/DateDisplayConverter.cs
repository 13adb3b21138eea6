/*
 * One-way converter that shows a DateTime as local-time text. It uses the binding parameter as the
 * format string, or "t" (short time) by default. Any other value, or a failed format, yields an
 * empty string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PellaRel
{
	public class DateDisplayConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				if (!(value is DateTime))
					return string.Empty;

				var format = "t";
				if (parameter is string)
					format = (string)parameter;
				var localTime = (DateTime)value;
				localTime = localTime.ToLocalTime();
				return localTime.ToString(format);
			}
			catch (Exception)
			{

			}

			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
