/*
 * Makes a view visible only when the bound text is null or empty, and collapses it for any other
 * text, whitespace included.
 */
using System;
using System.Globalization;
using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class InverseStringToVisibilityConverter : MvxBaseVisibilityValueConverter<string>
    {
        protected override MvxVisibility Convert(string value, object parameter, CultureInfo culture) {
            if (string.IsNullOrEmpty(value))
            {
                return MvxVisibility.Visible;
            }

            return MvxVisibility.Collapsed;
        }
    }
}
