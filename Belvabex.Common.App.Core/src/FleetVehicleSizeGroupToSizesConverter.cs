/*
 * Turns a vehicle size group into text with one line per permitted size. When there is no group,
 * the binding parameter's text is shown instead.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Converters;
using System;
using System.Globalization;
using System.Linq;
namespace Belvabex.Common.App.Core
{
    public class FleetVehicleSizeGroupToSizesConverter : MvxValueConverter<FleetVehicleSizeGroup, string>
    {
        protected override string Convert(FleetVehicleSizeGroup value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Each line reads "<axle code> - <size name>"; a size with no Size object leaves
                // the name blank after the dash.
                return String.Join(Environment.NewLine, value.FleetVehiclePermittedSizes
                    .Select(size => $"{size.AxleCode} - {size.Size?.Name}"));
            }
            else if (parameter is string strParam &&
                     !String.IsNullOrEmpty(strParam))
            {
                return strParam;
            }
            // Empty text results when there is no group and the parameter is not a non-empty
            // string.
            return String.Empty;
        }
    }
}
