/*
 * Shows "--" for null or empty text and passes all other text, including whitespace-only text,
 * through unchanged.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class EmptyValueConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }
            return "--";
        }
    }
}
