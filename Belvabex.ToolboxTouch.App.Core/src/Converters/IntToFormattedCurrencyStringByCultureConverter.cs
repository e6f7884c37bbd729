/*
 * Shows a nullable int prefixed with the ISO currency code of the binding culture's region, and
 * parses such text back to an int after removing that code.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class IntToFormattedCurrencyStringByCultureConverter : MvxValueConverter<int?, string>
    {
        protected override string Convert(int? value, Type targetType, object parameter, CultureInfo culture)
        {
            // For example, a de-DE culture gives "EUR", so 250 shows as "EUR 250".
            string isoCurrencySymbol = new RegionInfo(culture.LCID).ISOCurrencySymbol;
            if (!value.HasValue)
            {
                return null;
            }
            
            return isoCurrencySymbol + " " + value.ToString().Replace(isoCurrencySymbol, "");
        }

        protected override int? ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            
            string parsed = value.Replace(new RegionInfo(culture.LCID).ISOCurrencySymbol, "").Trim();

            if (string.IsNullOrEmpty(parsed))
            {
                return null;
            }

            // Text that still fails to parse, such as "12a", returns 0, because TryParse leaves l
            // at 0.
            Int32.TryParse(parsed, out int l);
            return l;
            
            
        }
    }
}
