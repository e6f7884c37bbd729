/*
 * Formats a nullable pressure value through IPressureFormatService, which is resolved once when
 * the converter is created. A null value shows "--" without calling the service.
 */
using System;
using System.Globalization;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using MvvmCross;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class PressureValueConverter : MvxValueConverter<double?, string>
    {
        private readonly IPressureFormatService pressureFormatService;
       
        public PressureValueConverter()
        {
            this.pressureFormatService = Mvx.IoCProvider.Resolve<IPressureFormatService>();
        }
        
        protected override string Convert(double? value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (!value.HasValue)
            {
                return "--";
            }

            // The still-nullable value and the binding culture are handed over as they are; the
            // unit and precision are left to the service.
            return pressureFormatService.ToFormattedString(value, culture);
        }
    }
}
