/*
 * Two-way binding converter between a nullable double and text that resolves its cultures from the
 * dependency container instead of using the binding's culture. For display it uses the device
 * culture, or the account user's culture when the device culture is neutral. For input it rewrites
 * the user culture's decimal separator into the device one and parses with the device culture.
 * When that fails and the device culture is neutral, it swaps dots and commas and parses once
 * more.
 */
using Belvabex.Common.App.Core.Utilities;
using MvvmCross.Converters;
using System;
using System.Globalization;
using System.Linq;

namespace Belvabex.Common.App.Core
{
    public class DoubleToStringUserCultureConverter : MvxValueConverter<double?,string>
    {
        protected override string Convert(double? value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.HasValue)
            {
                var platformCulture = GetDeviceCulture();
                return value.Value.ToString(platformCulture.IsNeutralCulture ? GetUserCulture() : platformCulture);
            }

            return null;
        }

        protected override double? ConvertBack(string value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Empty or null text clears the bound value to null.
            if (String.IsNullOrEmpty(value))
            {
                return null;
            }

            var accountCulture = GetUserCulture();
            var platformCulture = GetDeviceCulture();

            // Localize the user inputted text to match the device's requirements if needed
            if (accountCulture.NumberFormat.NumberDecimalSeparator != platformCulture.NumberFormat.NumberDecimalSeparator)
            {
                // Example: user separator "," and device separator "." turn "12,5" into "12.5"
                // before parsing.
                value = value.Replace(accountCulture.NumberFormat.NumberDecimalSeparator, platformCulture.NumberFormat.NumberDecimalSeparator);
            }
            double result;
            // NumberStyles.Number accepts a sign, thousands separators and surrounding white
            // space, but no exponent.
            if (double.TryParse(value, NumberStyles.Number, platformCulture, out result))
            {
                return result;
            }
            else if(platformCulture.IsNeutralCulture)
            {
                // Neutral Culture decimal separator should be either '.' or ','. If not, we assume the user is typing an invalid input and avoid switching to the other culture
                value = new string(value.Select(v =>
                {
                    // Swaps every dot and comma, so "12,5" becomes "12.5" and "1.234,5" becomes
                    // "1,234.5".
                    if(v == '.')
                    {
                        return ',';
                    }
                    else if(v == ',')
                    {
                        return '.';
                    }
                    return v;
                }).ToArray());
                if (double.TryParse(value, NumberStyles.Number, platformCulture, out result))
                {
                    return result;
                }
            }
            // Text that no attempt can parse yields null instead of throwing.
            return null;
        }

        /// <summary>
        /// Both cultures are resolved again on every conversion, so a change in device or account
        /// culture applies to the next value shown or typed.
        /// </summary>
        private CultureInfo GetDeviceCulture()
        {
            var platformService = DependencyManager.Resolve<ToolboxTouch.Domain.Interfaces.Platform.IPlatformService>();
            return platformService.GetDeviceCulture();
        }

        private CultureInfo GetUserCulture()
        {
            var accountService = DependencyManager.Resolve<ToolboxTouch.Domain.Interfaces.Services.IAccountService>();
            return accountService.CurrentUserCultureInfo;
        }
    }
}
