/*
 * Passes values to the view unchanged. On the way back it turns false, null and values whose text
 * is empty into null, so the source gets no value.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;
namespace Belvabex.Common.App.Core
{
    public class NullableValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: false goes back as null, while true stays true.
            if (value is bool)
            {
                var val = (bool)value;
                return ConvertBoolBack(val);
            }
            else if (value != null && !string.IsNullOrEmpty(value.ToString()))
            {
                return value;
            }
            return null;
        }

        private object ConvertBoolBack(bool value)
        {
            if (value)
            {
                return value;
            }
            return null;
        }
    }   
}
