/*
 * Works out a grid color for each vehicle mounting position from tire inspections, position
 * severity details and task details. GetMountingPositionColors picks the positions that have any
 * relevant data and asks GetColorCodeForInspection for each one. That method gathers inspection
 * conditions (valve cap, damage, inaccessible valve, and for non-spare tires pressure and tread
 * depth against the axle's standard, including the dual tire) plus severity conditions. Any
 * critical count gives the critical color, otherwise any warning count gives the warning color,
 * otherwise the default.
 */
using System.Collections.Generic;
using System.Linq;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.Utilities
{
    public class TrackedTireInspectionColorManager
    {
        /// <summary>
        /// Layout positions used both to choose which positions get a color and to find dual
        /// partners through CodeDual.
        /// </summary>
        private IEnumerable<VehicleLayoutMountingPosition> vehicleLayoutMountingPositions;
        private IEnumerable<Damage> damages;
        protected IEnumerable<IVehicleStandard> Standards { get; set; }
        protected IVehicleDefaults VehicleDefaults { get; set; }
        protected IEnumerable<VehicleLayoutAxle> VehicleLayoutAxles { get; set; }

        public TrackedTireInspectionColorManager(IEnumerable<IVehicleStandard> standards, IVehicleDefaults vehicleDefaults,
            IEnumerable<VehicleLayoutAxle> vehicleLayoutAxles,
            IEnumerable<VehicleLayoutMountingPosition> vehicleLayoutMountingPositions, IEnumerable<Damage> damages)
        {
            Standards = standards;
            VehicleDefaults = vehicleDefaults;
            VehicleLayoutAxles = vehicleLayoutAxles;
            this.vehicleLayoutMountingPositions = vehicleLayoutMountingPositions;
            this.damages = damages;
        }

        public List<KeyValuePair<string, string>> GetMountingPositionColors(IEnumerable<TrackedTireInspection> inspections, 
            IEnumerable<PositionDetail> positionDetails, 
            IEnumerable<PositionTaskDetail> positionTaskDetails)
        {
            // A position is kept if it has an inspection marked as inspected, a position detail
            // with a severity, or any task detail. Inspections match by code and the others by
            // description; a null collection counts as no match through the == true comparison.
            // Results follow the order of the layout positions.
            return vehicleLayoutMountingPositions.Where(
                m => inspections?.Any(e => e.MountingPositionCode == m.MountingPositionCode && e.HasBeenInspected) == true
                || positionDetails?.Any(td => td.MountingPosition == m.Description && td.Severity != null) == true
                || positionTaskDetails?.Any(ptd => ptd.MountPosition == m.Description) == true)
                .Select(mp => GetColorCodeForInspection(mp, inspections, positionDetails, positionTaskDetails)).ToList();
        }

        private KeyValuePair<string, string> GetColorCodeForInspection(VehicleLayoutMountingPosition mountingPosition,
            IEnumerable<TrackedTireInspection> existingInspections, IEnumerable<PositionDetail> positionDetails, 
            IEnumerable<PositionTaskDetail> positionTaskDetails)
        {
            var conditions = new List<InspectionCondition>();

            var inspection =
                existingInspections?.FirstOrDefault(i => i.MountingPositionCode == mountingPosition.MountingPositionCode);

            // The lookups here do not re-check HasBeenInspected or Severity, so a position kept
            // for one source also picks up conditions from the others.
            if (inspection != null)
            {
                conditions.AddRange(new InspectionCondition[]
                {
                    inspection.ToValveCapCondition(), GetDamageById(inspection.LatestDamageId ?? 0)?.ToCondition(),
                    inspection.ToInaccessibleValveCondition()
                });
                if (!mountingPosition.IsSpareTire)
                {
                    var dualInspection = DualInspectionFor(mountingPosition, existingInspections);
                    // AxleNumber.Value throws if a non-spare position has no axle number.
                    conditions.AddRange(new InspectionCondition[]{GetPressureCondition(mountingPosition.AxleNumber.Value, inspection, dualInspection),
                        GetTreadDepthCondition(mountingPosition.AxleNumber.Value, inspection, dualInspection)});
                }
            }

            var positionDetail = positionDetails?.FirstOrDefault(i => i.MountingPosition == mountingPosition.Description);
            if (positionDetail != null)
            {
                conditions.Add(new ToolboxSeverityCondition(positionDetail));
            }

            var positionTaskDetail = positionTaskDetails?.FirstOrDefault(i => i.MountPosition == mountingPosition.Description);
            if (positionTaskDetail != null)
            {
                conditions.Add(new ToolboxSeverityCondition(positionTaskDetail));
                if (positionTaskDetail.TaskDetails != null)
                {
                    var toolboxSeverityConditions =
                        positionTaskDetail.TaskDetails.Select(td => new ToolboxSeverityCondition(td)).ToList();
                    conditions.AddRange(toolboxSeverityConditions);
                }
            }

            var gridSquareBackgroundColor = "#00801A";
            // A lifted comparison against null is false, so null conditions never count; critical
            // is checked first and wins over warnings.
            if (conditions.Any(c => c?.CriticalConditionCount > 0))
            {
                gridSquareBackgroundColor = "#CF3135";
            }
            else if (conditions.Any(c => c?.WarningConditionCount > 0))
            {
                gridSquareBackgroundColor = "#FF8B03";
            }

            return new KeyValuePair<string, string>(mountingPosition.MountingPositionCode, gridSquareBackgroundColor);
        }

        /// <summary>
        /// Steer-axle positions get no dual. Otherwise the dual is the layout position whose
        /// CodeDual equals this position's code, and its inspection is returned, or null when none
        /// matches.
        /// </summary>
        private TrackedTireInspection DualInspectionFor(VehicleLayoutMountingPosition position,
            IEnumerable<TrackedTireInspection> inspections)
        {
            if (!AxleForMountingPosition(position).IsSteerAxle())
            {
                var dualMountingPosition =
                    vehicleLayoutMountingPositions.FirstOrDefault(mp => mp.CodeDual == position.MountingPositionCode);
                return inspections.FirstOrDefault(i =>
                    i.MountingPositionCode == dualMountingPosition?.MountingPositionCode);
            }

            return null;
        }

        private PressureCondition GetPressureCondition(int axleNumber, TrackedTireInspection currentInspection,
            TrackedTireInspection dualInspection)
        {
            var pressureCondition = PressureCondition.Get(StandardFor(axleNumber), VehicleDefaults);
            // Each value prefers the last inspection reading and falls back to the fitment
            // reading; a missing dual inspection gives null.
            pressureCondition.UpdateCurrentValue(currentInspection.LastInspectionPressure ?? currentInspection.FitmentPressure);
            pressureCondition.UpdateDualValue(dualInspection?.LastInspectionPressure ?? dualInspection?.FitmentPressure);
            pressureCondition.UpdateInaccessibleValveValue(currentInspection.LastInspectionInaccessibleValve ??
                                                              currentInspection.FitmentInaccessibleValve);
            return pressureCondition;
        }

        private TreadDepthCondition GetTreadDepthCondition(int axleNumber, TrackedTireInspection currentInspection,
            TrackedTireInspection dualInspection)
        {
            var treadDepthCondition = TreadDepthCondition.Get(StandardFor(axleNumber));
            // Each depth is the smaller of the fitment and last-inspection readings; dual depths
            // are left unset when there is no dual inspection.
            treadDepthCondition.CurrentDepths.DepthOne = MinRtd1Depth(currentInspection);
            treadDepthCondition.CurrentDepths.DepthTwo = MinRtd2Depth(currentInspection);
            if (dualInspection != null)
            {
                treadDepthCondition.DualDepths.DepthOne = MinRtd1Depth(dualInspection);
                treadDepthCondition.DualDepths.DepthTwo = MinRtd2Depth(dualInspection);
            }

            return treadDepthCondition;
        }

        private double? MinRtd1Depth(TrackedTireInspection inspection)
        {
            return GetMinValue(inspection.FitmentRtd1, inspection.LastInspectionRtd1);
        }

        private double? MinRtd2Depth(TrackedTireInspection inspection)
        {
            return GetMinValue(inspection.FitmentRtd2, inspection.LastInspectionRtd2);
        }

        private double? GetMinValue(double? firstValue, double? secondValue)
        {
            // Enumerable.Min on nullable doubles skips nulls and returns null when every value is
            // null: 12.0 and 8.5 give 8.5, null and 7.0 give 7.0, null and null give null.
            return new List<double?> { firstValue, secondValue }.Where(value => value != null).Min();
        }

        private Damage GetDamageById(int damageId)
        {
            return damages.FirstOrDefault(d => d.Id == damageId);
        }

        private IVehicleStandard StandardFor(int axleNumber)
        {
            // Matches the axle number's decimal string against AxleCode, e.g. axle 2 matches "2";
            // with no match the condition factories receive null.
            return Standards.FirstOrDefault(s => s.AxleCode == axleNumber.ToString());
        }

        private VehicleLayoutAxle AxleForMountingPosition(VehicleLayoutMountingPosition mountingPosition)
        {
            // Returns null when no axle has the position's axle number.
            return VehicleLayoutAxles.FirstOrDefault(x => x.AxleNumber == mountingPosition.AxleNumber);
        }
    }
}
