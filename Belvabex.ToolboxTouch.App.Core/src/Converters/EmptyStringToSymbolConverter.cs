/*
 * Passes non-blank text through. Null, empty or whitespace text is replaced with the string
 * parameter, or with "-" when that parameter is missing or blank.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class EmptyStringToSymbolConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }
            
            var parameterAsString = parameter as string;
            // A non-string parameter counts as missing, because the as cast yields null.
            if (parameterAsString == null || string.IsNullOrWhiteSpace(parameterAsString))
            {
                return "-";
            }
            
            return parameterAsString;
        }
    }
}
