/*
 * Abbreviates a nullable number with K and M suffixes, checking thresholds from largest to
 * smallest so that each value takes the first band it reaches. Null gives null.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using Belvabex.ToolboxTouch.Domain.Helpers;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class DoubleToRomanNumberStringConverter : MvxValueConverter<double?, string>
    {
        protected override string Convert(double? value, Type targetType, object parameter, CultureInfo culture)
        {
            if(!value.HasValue)
            {
                return null;
            }

            double valueAsNumber = value.Value;

            // From 100,000,000 up, the result is whole millions with group separators: 123,456,789
            // gives "123M".
            if (valueAsNumber >= 100000000d)
            {
                return (valueAsNumber / 1000000d).ToString("#,0M");
            }

            // From 10,000,000 to under 100,000,000, one decimal is kept: 12,340,000 gives "12.3M".
            if(valueAsNumber >= 10000000d)
            {
                return (valueAsNumber / 1000000d).ToString("0.#") + "M";
            }

            if(valueAsNumber >= 100000d)
            {
                return (valueAsNumber / 1000d).ToString("#,0K");
            }

            if(valueAsNumber >= 10000d)
            {
                return (valueAsNumber / 1000d).ToString("0.#") + "K";
            }

            // From 1,000 to under 10,000, up to two decimals are kept: 1,234 gives "1.23K".
            if(valueAsNumber >= 1000d)
            {
                return (valueAsNumber / 1000d).ToString("0.##") + "K";
            }

            return valueAsNumber.ToString("#,0");
        }
    }
}
