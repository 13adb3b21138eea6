using System;
using System.Globalization;

namespace PellaRel
{
	public static class DateTimeExtension
	{
		/// <summary>
		/// The date in the current culture's short date format.
		/// </summary>
		public static string ToCultureShortDate(this DateTime date)
		{
			return date.ToString("d", CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Reads a date in the current culture's short date format; null when it is none.
		/// </summary>
		public static DateTime? FromCultureShortDate(this string str)
		{
			DateTime date;
			if (DateTime.TryParseExact(str, "d", CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
			{
				return date;
			}
			return null;
		}
	}
}
