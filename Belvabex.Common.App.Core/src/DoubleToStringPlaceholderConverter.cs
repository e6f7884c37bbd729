/*
 * Shows a nullable double as text, with "--" standing in when there is no value.
 */
using MvvmCross.Converters;
using System;
namespace Belvabex.Common.App.Core
{
	public class DoubleToStringPlaceholderConverter : MvxValueConverter<double?,string>
	{
		protected override string Convert(double? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            if (!value.HasValue)
                return "--";

            // Uses the current thread culture, not the culture argument.
            return value.ToString();
		}
	}
}
