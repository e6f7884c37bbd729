/*
 * Classifies a pressure reading as critical or warning through base-class limit checks, taking the
 * critical floor MinPSI either straight from the vehicle standard or as a percentage below the
 * recommended pressure.
 */
using Belvabex.ToolboxTouch.App.Core.Helper.PressureInfo.Base;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System;

namespace Belvabex.ToolboxTouch.App.Core.Helper.PressureInfo.Handlers
{
    public class MinPSIBasedInfoHandler : BasePressureInfoHandler
    {
        public MinPSIBasedInfoHandler(IVehiclePressureDefaults defaults, IVehicleStandard standards) : base(defaults, standards)
        {
        }

        public override double? MinPSI => Standard.MinPSI;

        public override bool IsCritical(decimal pressure)
        {
            return pressure <= (decimal) MinPSI.Value || IsEqualOrAboveUpperLimit(pressure);
        }

        public override bool IsWarning(decimal pressure)
        {
            // The strict greater-than keeps readings at or below MinPSI out of warning, so they
            // count only as critical.
            return pressure > (decimal) MinPSI.Value && IsEqualOrBelowLowerLimit(pressure);
        }
    }

    public class PercentageBasedInfoHandler : BasePressureInfoHandler
    {
        public PercentageBasedInfoHandler(IVehiclePressureDefaults defaults, IVehicleStandard standard) : base(defaults, standard)
        {
        }

        /// <summary>
        /// Critical limit 20 and recommended 35 give |0.2 - 1| = 0.8, so MinPSI is floor(35 × 0.8)
        /// = 28.
        /// </summary>
        public override double? MinPSI => Convert.ToDouble(Math.Floor((decimal) (RecommendedPressure * Convert.ToDouble(Math.Abs((decimal) Defaults.CriticalLimit.Value / 100 - decimal.One)))));

        public override bool IsCritical(decimal pressure)
        {
            return pressure <= (decimal)MinPSI.Value || IsEqualOrAboveUpperLimit(pressure);
        }

        public override bool IsWarning(decimal pressure)
        {
            // Low readings at or below MinPSI can also be warnings here.
            return IsEqualOrBelowLowerLimit(pressure);
        }
    }
}
