/*
 * Shows a nullable double followed by a percent sign, giving "--%" when null.
 */
using MvvmCross.Converters;
using System;
namespace Belvabex.Common.App.Core
{
	public class DoubleToStringPlaceholderPercentageConverter : MvxValueConverter<double?, string>
	{
		protected override string Convert(double? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The culture argument is ignored; the number uses the current thread culture.
			return (value.HasValue ? value.ToString()  : "--" ) + "%";
		}
	}
}
