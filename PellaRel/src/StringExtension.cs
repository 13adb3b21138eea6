using System;
using System.Net;
using System.Collections.Generic;
using Diacritics.Extensions;

namespace PellaRel
{
	public static class StringExtension
	{
		/// <summary>
		/// Remove diacritics from the string and convert to lowercase.
		/// </summary>
		public static string Searchable(this string str)
		{
			return StringExtensions.RemoveDiacritics(str).ToLower();
		}

		/// <summary>
		/// Converts the string to a title case and keeps the rest as it is.
		/// </summary>
		public static string ToTitleCase(this string str)
		{
			if (str == null)
			{
				return null;
			}

			if (str.Length > 1)
			{
				return char.ToUpper(str[0]) + str.Substring(1).ToLower();
			}
			else
			{
				return str.ToUpper();
			}
		}

		/// <summary>
		/// Appends parameters to an uri and encodes them.
		/// </summary>
		public static string ToUri(this string uri, Dictionary<string, string> parameters)
		{
			foreach (var parameter in parameters)
			{
				string divider;

				// URL has already parameters
				if (uri != null && uri.Contains("?"))
				{
					// URL ends with divider
					if (uri.EndsWith("?", StringComparison.CurrentCulture) || uri.EndsWith("&", StringComparison.CurrentCulture))
					{
						divider = string.Empty;
					}
					else
					{
						divider = "&";
					}
				}
				// URL hast no parameters
				else
				{
					divider = "?";
				}

				// Only non-empty values are added to the URL.
				if (parameter.Value != string.Empty)
				{
					uri = uri + divider + WebUtility.UrlEncode(parameter.Key) + "=" + WebUtility.UrlEncode(parameter.Value);
				}
			}

			return uri;
		}
	}
}
