/*
 * Negates a nullable bool in both binding directions so a view can show the opposite of the source
 * flag.
 */
using MvvmCross.Converters;
using System;
namespace Belvabex.Common.App.Core
{
	public class BooleanReverseValueConverter: MvxValueConverter<bool?, bool>
	{
        protected override bool Convert(bool? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
			// Null counts as false here, so a null source shows as true.
			return !value.GetValueOrDefault();
        }

        protected override bool? ConvertBack(bool value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only negates again, so the source never receives null.
            return !value;
        }
    }
}
