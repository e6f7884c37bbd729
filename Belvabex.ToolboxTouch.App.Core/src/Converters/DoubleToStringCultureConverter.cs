/*
 * A two-way converter between a nullable double and text. It uses the device culture from
 * IPlatformService in both directions and ignores the binding's culture argument.
 */
using System;
using System.Globalization;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class DoubleToStringCultureConverter : MvxValueConverter<double?, string>
    {
        protected override string Convert(double? value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.HasValue)
            {
                return value.Value.ToString(GetCulture());
            }

            return null;
        }

        protected override double? ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            double result;
            // NumberStyles.Number accepts signs, a decimal point and group separators. Unparsable
            // or empty text gives null rather than an error.
            if (double.TryParse(value, NumberStyles.Number, GetCulture(), out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// The culture is looked up on every conversion rather than cached.
        /// </summary>
        private CultureInfo GetCulture()
        {
            var platformService = DependencyManager.Resolve<IPlatformService>();
            return platformService.GetDeviceCulture();
        }
    }
}
