/*
 * Shows the binding parameter's text when the value is false and null when it is true. The
 * parameter must not be null when the value is false, because ToString is called on it.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    [Obsolete("Refactor usage and remove")]
    public class BooleanToStringConverter : MvxValueConverter<bool, string>
    {
        protected override string Convert(bool value, Type targetType, object parameter, CultureInfo culture) {
            if (!value)
            {
                return parameter.ToString();
            }

            return null;
        }
    }
}
