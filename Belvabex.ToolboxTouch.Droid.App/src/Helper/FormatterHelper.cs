/*
 * Converts between raw numeric text typed by the user and locale-formatted display strings for
 * plain numbers, percentages, currency, temperatures and values followed by a unit text. Each
 * formatter parses the text, applies a default or a clamp, and formats the result with a culture
 * built from the user's language code held by DownloadedDataHelper. Each Remove method strips that
 * formatting back to text that can be parsed. Most methods parse with the current thread culture;
 * only the two precision methods parse with the user's culture. Most formatters return empty or
 * null input unchanged.
 */
using Android.Text;
using Belvabex.Common.App.Core;
using Microsoft.AppCenter.Crashes;
using System;
using System.Globalization;
using System.Linq;

namespace Belvabex.ToolboxTouch.Droid.App.Helper
{
    public static class FormatterHelper
    {
        internal static string MaxValueFormatter(string value, double maxValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Text that does not parse is treated as the maximum, not as zero: "abc" with maxValue
            // 500 displays as 500. Values below zero are not raised.
            if (!double.TryParse(value, out double formattedValue))
            {
                formattedValue = maxValue;
            }
            if (maxValue < formattedValue)
            {
                formattedValue = maxValue;
            }
            // N0 rounds to a whole number and adds group separators; for example, 12345.6 in en-US
            // gives "12,346".
            return NumberThousandSeperator(formattedValue);
        }

        internal static string MaxMinValueFormatter(string value, double maxValue, double minValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Text that does not parse falls back to minValue. The minimum check runs before the
            // maximum check, so if minValue exceeds maxValue the result is maxValue.
            if (!double.TryParse(value, out double formattedValue))
            {
                formattedValue = minValue;
            }
            if (minValue > formattedValue)
            {
                formattedValue = minValue;
            }
            if (maxValue < formattedValue)
            {
                formattedValue = maxValue;
            }
            return NumberThousandSeperator(formattedValue);
        }

        internal static string NumberThousandSeperator(double tempValue)
        {
            // CreateSpecificCulture maps a neutral code such as "de" to a specific culture and
            // throws on an unknown name.
            var culture = CultureInfo.CreateSpecificCulture(DownloadedDataHelper.GetInstance().UserInfo.LanguageCode);
            return tempValue.ToString("N0", culture);
        }
        internal static string RemoveNonDecimalFormatter(string value)
        {
            // Keeps only digits, so "1,234.5" becomes "12345" and any decimal part merges into the
            // integer.
            return new string(value.Where(c => char.IsDigit(c)).ToArray());
        }

        internal static string PercentageFormatter(string value, double maxValue = 100)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Text that does not parse becomes 0 here, unlike in MaxValueFormatter. Negative
            // values are not raised.
            if (!double.TryParse(value, out double pr))
            {
                pr = 0;
            }
            if (maxValue < pr)
            {
                pr = maxValue;
            }

            return PercentageFormatter(pr);
        }

        internal static string RemoveCurrencyFormatter(string value)
        {
            value = new string(value.Where(c => char.IsDigit(c)).ToArray());
            if (!double.TryParse(value, out double result))
            {
                // Returns null when no digits remain, for example for empty text.
                return null;
            }
            return result.ToString();
        }

        internal static string PercentageFormatter(double value)
        {
            // P0 multiplies by 100, so dividing first keeps the number the user typed: 45 becomes
            // 0.45, which shows as "45%" or "45 %" depending on the culture.
            value /= 100;
            var culture = CultureInfo.CreateSpecificCulture(DownloadedDataHelper.GetInstance().UserInfo.LanguageCode);
            return value.ToString("P0", culture);
        }

        internal static string RemovePercentageFormatter(string value)
        {
            value = new string(value.Where(c => char.IsDigit(c)).ToArray());
            if (!double.TryParse(value, out double pr))
            {
                pr = 0;
            }

            // Empty or digit-free text yields "0", not an empty string.
            return pr.ToString();
        }

        internal static string CurrencyFormatter(string value, string currencyValue, double? maxValue = null)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Text that does not parse yields null rather than a fallback value.
            if (!double.TryParse(value, out double formattedValue))
            {
                return null;
            }

            // Only an upper cap applies, so negative amounts pass through.
            double temperatureValue = formattedValue;

            if (maxValue != null && formattedValue > maxValue)
            {
                temperatureValue = (double)maxValue;
            }

            var culture = CultureInfo.CreateSpecificCulture(DownloadedDataHelper.GetInstance().UserInfo.LanguageCode);
            // The new culture instance is writable, so the symbol is overridden for this call
            // only. C0 rounds to whole units; for example, 1234.4 with "€" in de-DE gives "1.234
            // €".
            culture.NumberFormat.CurrencySymbol = currencyValue ?? string.Empty;
            return temperatureValue.ToString("C0", culture);
        }

        internal static string MaxValuePrecisionFormatter(string value, double maxValue, int precision)
        {
            return MaxMinValuePrecisionFormatter(value, 0, maxValue, precision);
        }

        internal static string MaxMinValuePrecisionFormatter(string value, double minValue, double maxValue, int precision)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var culture = CultureInfo.CreateSpecificCulture(DownloadedDataHelper.GetInstance().UserInfo.LanguageCode);
            // Normalises the typed separator to the culture's separator, so "3.5" and "3,5" both
            // parse as three and a half in either kind of culture. Only AllowDecimalPoint is set,
            // so text with group separators or a sign does not parse.
            if (culture.NumberFormat.NumberDecimalSeparator == ",")
            {
                value = value.Replace('.', ',');
            }
            else
            {
                value = value.Replace(',', '.');
            }

            if (!double.TryParse(value, NumberStyles.AllowDecimalPoint, culture, out double formattedValue))
            {
                // Input that does not parse shows minValue with precision decimals.
                return minValue.ToString($"N{precision}", culture);
            }

            if (minValue > formattedValue)
            {
                formattedValue = minValue;
            }

            if (maxValue < formattedValue)
            {
                formattedValue = maxValue;
            }

            // For example, 1234.567 with precision 2 in en-US gives "1,234.57".
            return formattedValue.ToString($"N{precision}", culture);
        }

        internal static string RemoveMaxValuePrecisionFormatter(string value, int precision)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            var culture = CultureInfo.CreateSpecificCulture(DownloadedDataHelper.GetInstance().UserInfo.LanguageCode);
            // Removes group separators before parsing; in de-DE, "1.234,50" becomes "1234,50", and
            // F2 then writes it back as "1234,50" without grouping.
            value = value.Replace(culture.NumberFormat.CurrencyGroupSeparator, string.Empty);

            if (!double.TryParse(value, NumberStyles.AllowDecimalPoint, culture, out double formattedValue))
            {
                // Text that still does not parse is returned with its separators already removed.
                return value;
            }

            return formattedValue.ToString($"F{precision}", culture);
        }

        internal static string TemperatureWithMaxValueFormatter(string value, double maxValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (!double.TryParse(value, out double formattedValue))
            {
                formattedValue = maxValue;
            }
            if (maxValue < formattedValue)
            {
                formattedValue = maxValue;
            }

            var culture = CultureInfo.CreateSpecificCulture(DownloadedDataHelper.GetInstance().UserInfo.LanguageCode);
            // F0 rounds away the decimals, and " °C" is appended after a space. Text that does not
            // parse shows the maximum.
            return formattedValue.ToString($"F0", culture) + " °C";
        }

        internal static string RemoveTemperatureFormatter(string value)
        {
            return value.Replace("°C", "").Trim();
        }

        internal static string CustomPrefixFormatter(string value, string prefix)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // The value comes first and the prefix text after it, joined by one space; "12"
                // with "kg" gives "12 kg".
                return value + " " + prefix;
            }

            return value;
        }

        internal static string CustomPrefixWithMaxValueFormatter(string value, double maxValue, string prefix)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (!double.TryParse(value, out double formattedValue))
            {
                formattedValue = maxValue;
            }
            if (maxValue < formattedValue)
            {
                formattedValue = maxValue;
            }

            var culture = CultureInfo.CreateSpecificCulture(DownloadedDataHelper.GetInstance().UserInfo.LanguageCode);
            return CustomPrefixFormatter(formattedValue.ToString($"F0", culture), prefix);
        }

        internal static string CustomPrefixWithMaxValuePrecisionFormatter(string value, double maxValue, int precision, string prefix)
        {
            // Clamps the value to the range from 0 to maxValue. Empty text stays empty and so gets
            // no prefix.
            string formattedValue = MaxMinValuePrecisionFormatter(value, 0, maxValue, precision);
            return CustomPrefixFormatter(formattedValue, prefix);
        }

        internal static string RemoveCustomPrefixFormatter(string value, string prefix)
        {
            // Removes every occurrence of prefix and trims the joining space. An empty prefix
            // makes Replace throw.
            return value.Replace(prefix, "").Trim();
        }
    }
}
