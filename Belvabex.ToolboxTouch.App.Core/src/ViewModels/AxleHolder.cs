/*
 * Wraps one axle's layout entry, vehicle standard and inspection cells, and answers two questions
 * for the data-entry screen. The first is whether the axle's tread depth and pressure inputs are
 * complete. The second is which input slot to focus next or previous. The outer and inner tire are
 * found again on every access by scanning the cells. The navigation methods walk a fixed order:
 * outer tread depth, inner tread depth, outer pressure, inner pressure. They skip any slot whose
 * tire needs no input, and hand off with NextAxle or PreviousAxle once the axle has nothing left.
 */
using System.Collections.Generic;
using System.Linq;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class AxleHolder
    {
        public VehicleLayoutAxle Axle { get; set; }
        public IVehicleStandard Standard { get; set; }
        public IEnumerable<InspectionDetailCellViewModel> Inspections { get; set; }

        /// <summary>
        /// FirstOrDefault means that if several cells share the same outer flag, only the first one
        /// counts; with no match the result is null.
        /// </summary>
        public InspectionDetailCellViewModel OuterTire => Inspections.FirstOrDefault(wp => wp.MountingPosition.IsOuterTire == true);
        public InspectionDetailCellViewModel InnerTire => Inspections.FirstOrDefault(wp => wp.MountingPosition.IsOuterTire == false);

        public AxleHolder(VehicleLayoutAxle axle, IVehicleStandard standard, IEnumerable<InspectionDetailCellViewModel> inspections)
        {
            Axle = axle;
            Standard = standard;
            Inspections = inspections;
        }

        public static AxleHolder Create(VehicleLayoutAxle axle, IVehicleStandard standard, IEnumerable<InspectionDetailCellViewModel> inspections)
        {
            return new AxleHolder(axle, standard, inspections);
        }

        public bool AreAxleTreadDepthsAndPressuresComplete()
        {
            // A missing tire counts as done. For example, an axle with only an inner cell gets
            // true from both outer checks, so only the inner tire's values decide the result.
            var treadDepthDone = IsInnerTreadDepthDone() && (IsOuterTreadDepthDone() || OuterTire == null);
            var pressuresDone = IsInnerPressureDone() && (IsOuterPressureDone() || OuterTire == null);

            return treadDepthDone && pressuresDone;
        }

        public bool IsInnerPressureDone()
        {
            // When InnerTire is null, the null-conditional comparison with true is false and the
            // method returns true. Pressure is pending only when the cell exists and NeedsPressure
            // returns true.
            return !(InnerTire?.NeedsPressure() == true);
        }

        public bool IsOuterPressureDone()
        {
            return !(OuterTire?.NeedsPressure() == true);
        }

        public bool IsInnerTreadDepthDone()
        {
            return InnerTire == null || IsTreadDepthDone(InnerTire);
        }

        public bool IsOuterTreadDepthDone()
        {
            return OuterTire == null || IsTreadDepthDone(OuterTire);
        }

        private bool IsTreadDepthDone(InspectionDetailCellViewModel inspection)
        {
            // A tire's tread depth counts as done once a value is entered, or whenever its
            // inspection group does not require a pull point check.
            return inspection.TreadDepth != null || !inspection.InspectionGroup.PullPointCheckNeeded;
        }
        /// <summary>
        /// Each case tests one slot and, if that tire needs no input, calls itself with that slot,
        /// so the search falls through at most four levels. For example, from PreviousAxle with no
        /// outer tire and an inner tire needing tread depth: OuterTire is null, so it recurses with
        /// OuterTreadDepth, then returns InnerTreadDepth. Any value without a case, NextAxle
        /// included, returns null.
        /// </summary>
        public WheelPositionInputPosition? NextAvailableInputPosition(WheelPositionInputPosition position)
        {
            switch (position)
            {
                case WheelPositionInputPosition.PreviousAxle:
                    if (OuterTire?.TreadDepthInputRequired() == true)
                        return WheelPositionInputPosition.OuterTreadDepth;
                    return NextAvailableInputPosition(WheelPositionInputPosition.OuterTreadDepth);
                case WheelPositionInputPosition.OuterTreadDepth:
                    if (InnerTire?.TreadDepthInputRequired() == true)
                        return WheelPositionInputPosition.InnerTreadDepth;
                    return NextAvailableInputPosition(WheelPositionInputPosition.InnerTreadDepth);
                case WheelPositionInputPosition.InnerTreadDepth:
                    if (OuterTire?.PressureInputRequired() == true)
                        return WheelPositionInputPosition.OuterPressure;
                    return NextAvailableInputPosition(WheelPositionInputPosition.OuterPressure);
                case WheelPositionInputPosition.OuterPressure:
                    if (InnerTire?.PressureInputRequired() == true)
                        return WheelPositionInputPosition.InnerPressure;
                    return NextAvailableInputPosition(WheelPositionInputPosition.InnerPressure);
                case WheelPositionInputPosition.InnerPressure:
                    // Reaching this point means no later slot on this axle needs input, so the
                    // caller moves to the next axle.
                    return WheelPositionInputPosition.NextAxle;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Mirrors NextAvailableInputPosition in reverse order: inner pressure, outer pressure,
        /// inner tread depth, outer tread depth. A value without a case, PreviousAxle included,
        /// returns null.
        /// </summary>
        public WheelPositionInputPosition? PreviousAvailableInputPosition(WheelPositionInputPosition position)
        {

            switch (position)
            {
                case WheelPositionInputPosition.NextAxle:
                    if (InnerTire?.PressureInputRequired() == true)
                        return WheelPositionInputPosition.InnerPressure;
                    return PreviousAvailableInputPosition(WheelPositionInputPosition.InnerPressure);
                case WheelPositionInputPosition.InnerPressure:
                    if (OuterTire?.PressureInputRequired() == true)
                        return WheelPositionInputPosition.OuterPressure;
                    return PreviousAvailableInputPosition(WheelPositionInputPosition.OuterPressure);
                case WheelPositionInputPosition.OuterPressure:
                    if (InnerTire?.TreadDepthInputRequired() == true)
                        return WheelPositionInputPosition.InnerTreadDepth;
                    return PreviousAvailableInputPosition(WheelPositionInputPosition.InnerTreadDepth);
                case WheelPositionInputPosition.InnerTreadDepth:
                    if (OuterTire?.TreadDepthInputRequired() == true)
                        return WheelPositionInputPosition.OuterTreadDepth;
                    return PreviousAvailableInputPosition(WheelPositionInputPosition.OuterTreadDepth);
                case WheelPositionInputPosition.OuterTreadDepth:
                    return WheelPositionInputPosition.PreviousAxle;
                default:
                    return null;
            }
        }
    }
}
