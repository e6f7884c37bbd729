/*
 * The reverse of BooleanToOpacityConverter: false gives full opacity 1, and true dims the view to
 * 0.4.
 */
using System;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class InverseBooleanToOpacityConverter : MvxValueConverter<bool, float>
    {
        protected override float Convert(bool value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (!value) 
            {
                return 1f;
            }

            return 0.4f;
        }
    }
} 
