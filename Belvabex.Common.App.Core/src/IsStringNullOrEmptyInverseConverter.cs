/*
 * Yields true when the bound string has at least one character, whitespace included, and false for
 * null or empty.
 */
using MvvmCross.Converters;
using System;

namespace Belvabex.Common.App.Core
{
    public class IsStringNullOrEmptyInverseConverter : MvxValueConverter<string, bool>
    {
        protected override bool Convert(string value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
