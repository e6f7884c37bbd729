/*
 * Scores a tire pressure reading and its dual partner into critical and warning counts. Creation
 * goes through Get, which builds a pressure info handler from the vehicle defaults and standard;
 * callers then push readings in with the Update methods, and every count is recomputed from the
 * stored values on each read. A null value drops its contribution. The handler decides all
 * thresholds, so this class only combines its answers.
 */
using Belvabex.ToolboxTouch.App.Core.Helper.PressureInfo.Factory;
using Belvabex.ToolboxTouch.App.Core.Helper.PressureInfo.Interface;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.Models.Conditions
{
    public class PressureCondition : DualCondition
    {
        /// <summary>
        /// A mismatch adds half a warning, so it weighs less than a real warning.
        /// </summary>
        private const double PRESSURE_MISMATCH_CONDITION_COUNT_VALUE = 0.5;

        protected PressureCondition(IVehicleStandard standard, IVehiclePressureDefaults defaults)
        {
            PressureInfoHandler = (new PressureInfoFactory()).Get(defaults, standard);
        }

        protected IPressureInfoHandler PressureInfoHandler { get; }
        protected double? CurrentPressure { get; set; }
        protected double? DualPressure { get; set; }
        protected bool? InaccessibleValve { get; set; }
        public static PressureCondition Get(IVehicleStandard standard, IVehiclePressureDefaults defaults)
        {
            return new PressureCondition(standard, defaults);
        }

        public override double CriticalConditionCount
        {
            get
            {
                // A critical pressure and an inaccessible valve each add 1, so the total ranges
                // from 0 to 2.
                double total = 0;

                if (CurrentPressure != null)
                    total += PressureInfoHandler.IsCritical((decimal)CurrentPressure.Value) ? 1 : 0;

                if (InaccessibleValve != null)
                    total += InaccessibleValve.Value ? 1 : 0;

                return total;
            }
        }

        public override double WarningConditionCount
        {
            get
            {
                // Example: if the handler reports a mismatch and a non-critical warning, this
                // returns 0.5 + 1 = 1.5.
                double mismatchCount = HasMismatch ? PRESSURE_MISMATCH_CONDITION_COUNT_VALUE : 0;
                double warningCount = IsWarningAndNotCritical ? 1 : 0;

                return mismatchCount + warningCount;
            }
        }

        public override bool HasMismatch
        {
            get
            {
                // Needs both readings; if either is null no mismatch is reported.
                if (CurrentPressure != null && DualPressure != null)
                    return PressureInfoHandler.HasPressureMismatch(CurrentPressure.Value, DualPressure.Value);
                else return false;
            }
        }

        public void UpdateCurrentValue(double? value)
        {
            CurrentPressure = value;
        }

        public void UpdateDualValue(double? dualValue)
        {
            DualPressure = dualValue;
        }

        public void UpdateInaccessibleValveValue(bool? value)
        {
            InaccessibleValve = value;
        }

        /// <summary>
        /// True when the current pressure is at or above the handler's upper limit; false without a
        /// reading.
        /// </summary>
        public bool IsAboveCritical
        {
            get
            {
                if (CurrentPressure != null)
                {
                    return PressureInfoHandler.IsEqualOrAboveUpperLimit((decimal)CurrentPressure.Value);
                }

                return false;
            }
        }

        private bool IsWarningAndNotCritical
        {
            get
            {
                if (CurrentPressure == null) return false;

                if (PressureInfoHandler.IsWarning((decimal)CurrentPressure.Value))
                {
                    return !PressureInfoHandler.IsCritical((decimal)CurrentPressure);
                }

                return false;
            }
        }
    }
}
