/*
 * Shows a nullable int as text, or "--" when it has no value; the culture argument is not used.
 */
using MvvmCross.Converters;
using System;
namespace Belvabex.Common.App.Core
{
	public class IntToStringPlaceholderConverter : MvxValueConverter<int?, string>
	{
		protected override string Convert(int? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (!value.HasValue)
				return "--";

			return value.ToString();
		}
	}
}
