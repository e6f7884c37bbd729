/*
 * Scores tread depth readings against a vehicle standard's pull point and against the dual tire's
 * readings. The current and dual readings are mutable holders that callers fill, and each count is
 * recomputed on read from them, the standard and LastInspectionRTD. Critical counts a minimum
 * depth at or below the pull point plus a first depth above the last inspection's; warnings count
 * a minimum just above the pull point plus half a point for a dual mismatch. With no current
 * depths every count is zero.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System.Linq;
using System;

namespace Belvabex.ToolboxTouch.App.Core.Models.Conditions
{

    public class TreadDepthCondition : DualCondition
    {
        /// <summary>
        /// A current and a dual depth must differ by more than 4 to count as a mismatch.
        /// </summary>
        private const int TREAD_DEPTH_MISMATCH_VALUE = 4;
        /// <summary>
        /// Minimum depths up to 2 above the pull point raise a warning.
        /// </summary>
        private const int TREAD_DEPTH_WARNING_LIMIT = 2;
        private const double TREAD_DEPTH_MISMATCH_CONDITION_COUNT_VALUE = 0.5;

        public TreadDepthReadings CurrentDepths { get; } = new TreadDepthReadings();
        public TreadDepthReadings DualDepths { get; } = new TreadDepthReadings();

        protected TreadDepthCondition(IVehicleStandard standard)
        {
            Standard = standard;
        }

        protected IVehicleStandard Standard { get; }
        public double? LastInspectionRTD { get; set; }

        public static TreadDepthCondition Get(IVehicleStandard standard)
        {
            return new TreadDepthCondition(standard);
        }

        public override double CriticalConditionCount
        {
            get
            {
                double total = 0;

                // The HasValue check comes first because MinValue throws when no depth is set.
                if (CurrentDepths.HasValue)
                    total += IsLessThanOrEqualToPullPoint() ? 1 : 0;

                if (IsTreadGreaterThanLastInspection())
                    total += 1;

                return total;
            }
        }

        public override double WarningConditionCount
        {
            get
            {
                double total = 0;

                if (CurrentDepths.HasValue)
                {
                    // Example with pull point 3: a minimum of 4 is at most 5 and above 3, adding
                    // 1; a minimum of 3 is critical instead and adds nothing here.
                    total += IsLessThanPullPointPlusWarningThreshold() && !IsLessThanOrEqualToPullPoint() ? 1 : 0;
                    total += HasMismatch ? TREAD_DEPTH_MISMATCH_CONDITION_COUNT_VALUE : 0;
                }

                return total;
            }
        }

        public override bool HasMismatch
        {
            get
            {
                if (CurrentDepths.HasValue && DualDepths.HasValue)
                {
                    var depths = CurrentDepths.GetDepths();
                    var dualDepths = DualDepths.GetDepths();

                    // Every current depth is compared with every dual depth; one pair apart by
                    // more than 4 is enough, e.g. current 10 and dual 5 differ by 5.
                    return depths.Any(depth => dualDepths.Any(dualDepth => Math.Abs(depth - dualDepth) > TREAD_DEPTH_MISMATCH_VALUE));
                }
                else
                {
                    return false;
                }
            }
        }

        private bool IsLessThanPullPointPlusWarningThreshold()
        {
            var lowestRtd = CurrentDepths.MinValue;
            var warningLimit = Standard.Pullpoint + TREAD_DEPTH_WARNING_LIMIT;

            return lowestRtd <= warningLimit;
        }

        private bool IsLessThanOrEqualToPullPoint()
        {
            var lowestRtd = CurrentDepths.MinValue;
            var pullpoint = Standard.Pullpoint;

            return lowestRtd <= pullpoint;
        }

        /// <summary>
        /// Uses DepthOne only. Returns false when DepthOne is not set, even if other depths
        /// are filled.
        /// </summary>
        private bool IsTreadGreaterThanLastInspection()
        {
            if (LastInspectionRTD.HasValue && CurrentDepths.DepthOne.HasValue)
                return CurrentDepths.DepthOne.Value > LastInspectionRTD.Value;

            return false;
        }
    }

    /// <summary>
    /// Holds up to four optional depth readings; GetDepths returns only the set ones, in order one
    /// to four, as a new list on each call.
    /// </summary>
    public class TreadDepthReadings
    {
        public double? DepthOne { get; set; }
        public double? DepthTwo { get; set; }
        public double? DepthThree { get; set; }
        public double? DepthFour { get; set; }

        public bool HasValue => GetDepths().Any();

        /// <summary>
        /// Enumerable.Min throws InvalidOperationException when no depth is set, so callers check
        /// HasValue first.
        /// </summary>
        public double MinValue
        {
            get
            {
                var values = GetDepths();
                return values.Min();
            }
        }

        public System.Collections.Generic.IEnumerable<double> GetDepths()
        {
            var depths = new System.Collections.Generic.List<double>();

            if (DepthOne.HasValue)
                depths.Add(DepthOne.Value);

            if (DepthTwo.HasValue)
                depths.Add(DepthTwo.Value);

            if (DepthThree.HasValue)
                depths.Add(DepthThree.Value);

            if (DepthFour.HasValue)
                depths.Add(DepthFour.Value);

            return depths;
        }
    }
}
