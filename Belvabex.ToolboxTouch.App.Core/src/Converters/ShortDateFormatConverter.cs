/*
 * Formats a date with the current thread culture's short date pattern; the binding culture is not
 * used.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class ShortDateFormatConverter : MvxValueConverter<DateTime, object>
    {
        protected override object Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToShortDateString();
        }
    }
}
