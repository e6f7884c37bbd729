using System;
using System.Globalization;

using Belvabex.ToolboxTouch.App.Core.Helper.LocalizedDateFormats;

namespace Belvabex.ToolboxTouch.Droid.App.Implementations.DateFormatter
{
	/// <summary>
	/// Medium date format of the device's current locale (for example "13 Dec 2026" or
	/// "Dec 13, 2026"): the day, the abbreviated month and the year, in the order the locale's
	/// long date pattern uses.
	/// </summary>
	public class DroidLocalizedDateFormatter : ILocalizedDateFormatter
	{
		public string GetMediumFormattedDate(DateTime dateTime)
		{
			var culture = CultureInfo.CurrentCulture;
			var longPattern = culture.DateTimeFormat.LongDatePattern;

			int dayIndex = longPattern.IndexOf('d');
			int monthIndex = longPattern.IndexOf('M');
			int yearIndex = longPattern.IndexOf('y');

			string pattern;
			if (yearIndex >= 0 && yearIndex < monthIndex && yearIndex < dayIndex)
			{
				pattern = "yyyy MMM d";
			}
			else if (monthIndex >= 0 && monthIndex < dayIndex)
			{
				pattern = "MMM d, yyyy";
			}
			else
			{
				pattern = "d MMM yyyy";
			}

			return dateTime.ToString(pattern, culture);
		}
	}
}
