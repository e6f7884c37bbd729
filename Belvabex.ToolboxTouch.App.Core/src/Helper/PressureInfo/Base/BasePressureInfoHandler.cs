/*
 * Provides shared pressure checks for a tire against its vehicle standard and the pressure
 * defaults. Subclasses supply the minimum PSI and the critical and warning rules. The limit
 * helpers compare the pressure's fractional deviation from the standard with a percentage from the
 * defaults.
 */
using System;
using Belvabex.ToolboxTouch.App.Core.Helper.PressureInfo.Interface;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.Helper.PressureInfo.Base
{
    public abstract class BasePressureInfoHandler : IPressureInfoHandler
    {
        protected readonly IVehiclePressureDefaults Defaults;
        protected readonly IVehicleStandard Standard;

        public abstract double? MinPSI { get; }
        
        public abstract bool IsCritical(decimal pressure);
        
        public abstract bool IsWarning(decimal pressure);

        protected BasePressureInfoHandler(IVehiclePressureDefaults defaults, IVehicleStandard standard)
        {
            this.Defaults = defaults;
            this.Standard = standard;
        }

        public double? RecommendedPressure => Standard.Pressure;
        
        public double? MaxPressureMismatch => Defaults.MaxPressureMismatch;

        /// <summary>
        /// True when the two pressures differ by at least the allowed mismatch; for example, 100
        /// and 94 with a limit of 5 give 6 &gt;= 5. A null limit makes the comparison false.
        /// </summary>
        public bool HasPressureMismatch(double pressure, double dualPressure) => 
            Math.Abs(pressure - dualPressure) >= MaxPressureMismatch;

        /// <summary>
        /// The absolute difference divided by the mean, rounded to two places; for example, 110 and
        /// 90 give 20 / 100 = 0.20. Two values that sum to zero throw DivideByZeroException.
        /// </summary>
        public decimal GetPercentDifferenceByAverage(decimal numberOne, decimal numberTwo) =>
            Math.Round(Math.Abs(numberOne - numberTwo) / ((numberOne + numberTwo) / 2), 2);
        
        /// <summary>
        /// WarningLimit is a percent. With a limit of 10 and a standard of 100, a pressure of 85
        /// gives -0.15, which is below the standard and at least 0.10 away, so the result is true.
        /// When the standard pressure is zero, the raw pressure stands in for the deviation.
        /// </summary>
        protected bool IsEqualOrBelowLowerLimit(decimal pressure)
        {
            var lowerLimit = Convert.ToDecimal(Defaults.WarningLimit) / 100;
            var differencePercent = Standard.Pressure == 0 ? pressure : pressure / (decimal)Standard.Pressure.Value - 1;

            return differencePercent < 0
                && lowerLimit != differencePercent
                && lowerLimit <= Math.Abs(differencePercent);
        }

        /// <summary>
        /// Uses CriticalLimit. With a standard of 100 and a limit of 15, a pressure of 120 gives
        /// 0.20 &gt;= 0.15, so the result is true. Pressures at or below the standard always give
        /// false.
        /// </summary>
        public bool IsEqualOrAboveUpperLimit(decimal pressure)
        {
            var upperLimit = Convert.ToDecimal(Defaults.CriticalLimit) / 100;
            var differencePercent = Standard.Pressure == 0 ? pressure : pressure / (decimal)Standard.Pressure.Value - 1;

            return differencePercent > 0
                   && upperLimit <= Math.Abs(differencePercent);
        }
    }
}
