/*
 * One-way converter that turns a bool into its opposite, for a switch that shows an opt-out.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PellaRel
{
	public class InverseBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(bool)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
