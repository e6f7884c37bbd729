/*
 * Turns text into an upper-case label ending in " :", so "Depth" gives "DEPTH :"; null or empty
 * text gives an empty string.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class StringWithColonConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value) ? "" : value.ToUpper() + " :";
        }
    }
}
