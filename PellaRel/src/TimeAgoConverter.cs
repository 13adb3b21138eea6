using System;
using System.Globalization;
using Xamarin.Forms;

using PellaRel.Resx;

namespace PellaRel
{
	public class TimeAgoConverter : IValueConverter
	{
		/// <summary>
		/// Format parts.
		/// </summary>
		protected virtual string Format(TimeAgo timeAgo, int time)
		{
			var key = "TimeAgo" + timeAgo.ToString();

			if (time != 1) {
				key += "Plural";
			}

			if (timeAgo != TimeAgo.Now) {
				return String.Format(Resources.TimeAgoLabel, time, Resources.ResourceManager.GetString(key));
			} else {
				return Resources.JustNowLabel;
			}
		}

		/// <summary>
		/// Converts the given DateTime to a result.
		/// </summary>
		/// <returns>The convert.</returns>
		/// <param name="value">Value.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="culture">Culture.</param>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				if (!(value is DateTime))
				{
					return string.Empty;
				}
				var date = (DateTime)value;
				var difference = (DateTime.UtcNow - date).TotalSeconds;

				var timeAgo = TimeAgo.Days;
				var time = 0;

				if (difference < 30d)
				{
					timeAgo = TimeAgo.Now;
				}
				else if (difference < 100d)
				{
					timeAgo = TimeAgo.Seconds;
					time = (int)difference;
				}
				else if (difference < 3600d)
				{
					timeAgo = TimeAgo.Minutes;
					time = (int)(difference / 60d);
				}
				else if (difference < 86400d)
				{
					timeAgo = TimeAgo.Hours;
					time = (int)(difference / 3600d);
				}
				else
				{
					timeAgo = TimeAgo.Days;
					time = (int)(difference / 86400d);
				}

				return Format(timeAgo, time);
			}
			catch (Exception e)
			{
				
			}
			return string.Empty;
		}

		/// <summary>
		/// Converts the value back.
		/// </summary>
		/// <returns>The convert back.</returns>
		/// <param name="value">Value.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="culture">Culture.</param>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
