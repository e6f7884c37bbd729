/*
 * Maps a bool to view opacity: true gives fully opaque 1, and false gives 0.4 so the view looks
 * dimmed.
 */
using System;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class BooleanToOpacityConverter : MvxValueConverter<bool, float>
    {
        protected override float Convert(bool value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (!value) 
            {
                return 0.4f;
            }

            return 1f;
        }
    }
}
