/*
 * Appends a percent sign to a nullable double's text using the current thread culture; null gives
 * just "%".
 */
using System;
using MvvmCross.Converters;
namespace Belvabex.Common.App.Core
{
	public class DoubleToStringWithPercentageConverter : MvxValueConverter<double?, string>
	{
		protected override string Convert(double? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            return value.ToString() + "%";
		}
	}
}
