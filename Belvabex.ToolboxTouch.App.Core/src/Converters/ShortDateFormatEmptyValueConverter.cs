/*
 * Shows "--" for null and for DateTime.MinValue alike, and otherwise the short date in the current
 * thread culture.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class ShortDateFormatEmptyValueConverter : MvxValueConverter<DateTime?, string>
    {
        protected override string Convert(DateTime? value, Type targetType, object parameter, CultureInfo culture)
        {
            
            if (!value.HasValue || value.Value == DateTime.MinValue)
            {
                return "--";
            }
            
            return value.Value.ToShortDateString();
        }
    }
}
