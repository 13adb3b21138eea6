/*
 * Abstracts reading the current CultureInfo and applying a new one as the locale.
 */
using System.Globalization;

namespace PellaRel
{
	public interface ILocalize
	{
		CultureInfo GetCurrentCultureInfo();

		void SetLocale(CultureInfo ci);
	}
}
