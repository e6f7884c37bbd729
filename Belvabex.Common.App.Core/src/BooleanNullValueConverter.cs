/*
 * Binding converter that maps a missing bool? to false and passes a present true or false through
 * unchanged as a boxed object.
 */
using MvvmCross.Converters;
using System;
namespace Belvabex.Common.App.Core
{
    public class BooleanNullValueConverter : MvxValueConverter<bool?, object>
    {
        protected override object Convert(bool? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!value.HasValue)
                return false;

            return value;
        }
    }
}
