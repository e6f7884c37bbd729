/*
 * Appends an asterisk to the bound text; a null string gives just "*".
 */
using MvvmCross.Converters;
using System;
namespace Belvabex.Common.App.Core
{
    public class StringWithRequiredSymbolConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return $"{value}*";
        }
    }
}
