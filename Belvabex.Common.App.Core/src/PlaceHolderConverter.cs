/*
 * Shows the bound string, or the binding parameter's text when the string is null or empty.
 */
using MvvmCross.Converters;
using System;
namespace Belvabex.Common.App.Core
{
	public class PlaceHolderConverter : MvxValueConverter<string,string>
	{
        protected override string Convert(string value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value))
                return parameter.ToString();

            return value;
        }
    }
}
