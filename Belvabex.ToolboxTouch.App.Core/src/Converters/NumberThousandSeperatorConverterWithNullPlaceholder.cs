/*
 * Shows "--" for null, and otherwise the number rounded to a whole value with group separators in
 * the current culture, so 12345.6 gives "12,346".
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class NumberThousandSeperatorConverterWithNullPlaceholder : MvxValueConverter<double?>
    {
        protected override object Convert(double? value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (!value.HasValue)
            {
                return "--";
            }

            return $"{value:#,##0}";
        }
       }
}
