/*
 * Counts critical and warning tire conditions across an untracked inspection and maps its mounting
 * positions to statuses and display colors. The yard check path loads mounting positions and axles
 * through the vehicle and master services and pairs each tire with its dual. The in-service path
 * takes mounting positions from the caller, skips spares and counts each tire at most once. Both
 * paths overwrite the shared lookups' Standard with each tire's axle standard just before
 * evaluating that tire, so the caller's object is left holding the last tire's standard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods
{
    public static class UntrackedInspectionExtensionMethods
    {
        /// <summary>
        /// The -1 keeps an inspection without details apart from one with zero conditions.
        /// </summary>
        public static async Task<int> GetImmediateActionConditionCountAsync(this UntrackedInspection self, IVehicleService vehicleService, VehicleConditionLookups vehicleConditionLookups, IMasterService masterService)
        {
            if (self.Details == null)
            {
                return -1;
            }
            return await GetYardCheckConditionCount(ConditionType.ImmediateAction, self, vehicleService, vehicleConditionLookups, masterService);
        }

        /// <summary>
        /// Returns the first standard whose axle code equals the axle number as text, so axle 2
        /// matches "2", and null when none matches. A null axle number matches only standards with
        /// a null axle code.
        /// </summary>
        internal static IVehicleStandard GetAxleSpecificOrDefaultStandard(this IEnumerable<IVehicleStandard> standards, int? axleNumber)
        {
            return standards.FirstOrDefault(s => s.AxleCode == axleNumber?.ToString());
        }

        public static async Task<int> GetWarningConditionCountAsync(this UntrackedInspection self, IVehicleService vehicleService, VehicleConditionLookups vehicleConditionLookups, IMasterService masterService)
        {
            if (self.Details == null)
            {
                return -1;
            }
            return await GetYardCheckConditionCount(ConditionType.Warning, self, vehicleService, vehicleConditionLookups, masterService);
        }

        /// <summary>
        /// Runs synchronously despite its name, and each non-spare tire with any critical condition
        /// adds exactly 1.
        /// </summary>
        public static int GetInServiceTireCriticalConditionCountAsync(this UntrackedInspection self, VehicleConditionLookups vehicleConditionLookups, IEnumerable<VehicleLayoutMountingPosition> mountingPositions)
        {
            if (self.Details == null)
            {
                return -1;
            }
            return GetInServiceTireConditionCount(self, ConditionType.ImmediateAction, vehicleConditionLookups, mountingPositions);
        }

        /// <summary>
        /// A tire adds 1 only when it has warnings and no critical condition, so this count and the
        /// critical count never include the same tire.
        /// </summary>
        public static int GetInServiceTireWarningConditionCountAsync(this UntrackedInspection self, VehicleConditionLookups vehicleConditionLookups, IEnumerable<VehicleLayoutMountingPosition> mountingPositions)
        {
            if (self.Details == null)
            {
                return -1;
            }
            return GetInServiceTireConditionCount(self, ConditionType.Warning, vehicleConditionLookups, mountingPositions);
        }

        /// <summary>
        /// Maps each mounting position to one status, with critical taking precedence over warning.
        /// Spare positions are Spare and are not evaluated.
        /// </summary>
        public static Dictionary<string, InspectionStatus> GetInServiceTireInspectionStatusAsync(this UntrackedInspection self, VehicleConditionLookups vehicleConditionLookups, IEnumerable<VehicleLayoutMountingPosition> mountingPositions)
        {
            var inspectionStatusDict = new Dictionary<string, InspectionStatus>();

            foreach (UntrackedInspectionDetail untrackedInspectionDetail in self.Details)
            {
                // A detail whose code is not among the supplied positions gets null here. Reading
                // its axle number in the non-spare branch then throws NullReferenceException.
                var mountingPosition = mountingPositions.FirstOrDefault(mp => mp.MountingPositionCode == untrackedInspectionDetail.MountingPositionCode);
                InspectionStatus inspectionState;

                if (untrackedInspectionDetail.IsSpareTireInspectionDetail())
                {
                    inspectionState = InspectionStatus.Spare;
                }
                else
                {
                    // This must run before the two checks below, because every condition they
                    // build reads this Standard.
                    vehicleConditionLookups.Standard = GetAxleSpecificOrDefaultStandard(vehicleConditionLookups.Standards, mountingPosition.AxleNumber);

                    var hasWarningConditions = untrackedInspectionDetail.HasInServiceTireWarningConditions(vehicleConditionLookups);
                    if (untrackedInspectionDetail.HasInServiceTireCriticalConditions(vehicleConditionLookups))
                    {
                        inspectionState = InspectionStatus.Critical;
                    }
                    else if (hasWarningConditions)
                    {
                        inspectionState = InspectionStatus.Warning;
                    }
                    else
                    {
                        inspectionState = InspectionStatus.CompleteWithNoCondition;
                    }
                }

                // When two details share a mounting position code, the first one's status is kept
                // and later ones are ignored.
                if (!inspectionStatusDict.ContainsKey(untrackedInspectionDetail.MountingPositionCode))
                {
                    inspectionStatusDict.Add(untrackedInspectionDetail.MountingPositionCode, inspectionState);
                }
            }

            return inspectionStatusDict;
        }

        /// <summary>
        /// Every status the dictionary can hold has a color in GetInspectionStatusToColor, so its
        /// NotSupportedException is not reached from here.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetInServiceTireInspectionStatusColorsAsync(this UntrackedInspection self, VehicleConditionLookups vehicleConditionLookups, IEnumerable<VehicleLayoutMountingPosition> mountingPositions)
        {
            return self.GetInServiceTireInspectionStatusAsync(vehicleConditionLookups, mountingPositions)
                       .Select(i => new KeyValuePair<string, string>(i.Key, GetInspectionStatusToColor(i.Value)))
                       .ToList();
        }

        /// <summary>
        /// The vehicle layout is found from the first detail's mounting position, and its axles are
        /// loaded once. Each detail's position is then fetched again so that its axle and dual
        /// partner can be resolved.
        /// </summary>
        private static async Task<int> GetYardCheckConditionCount(ConditionType conditionType, UntrackedInspection self, IVehicleService vehicleService, VehicleConditionLookups vehicleConditionLookups, IMasterService masterService)
        {
            var conditionCount = 0.0;
            var mountPosition = await vehicleService.GetVehicleLayoutMountingPositionAsync(self.IndividualVehicleId,
                                                                                self.Details.FirstOrDefault().MountingPositionCode);
            var vehicleLayoutAxles = await masterService.GetVehicleLayoutAxlesAsync(mountPosition.VehicleLayoutId);
            foreach (var untrackedInspectionDetail in self.Details)
            {
                var vehicleLayoutMountingPosition = await vehicleService.GetVehicleLayoutMountingPositionAsync(self.IndividualVehicleId,
                                                                                                    untrackedInspectionDetail.MountingPositionCode);
                // First throws InvalidOperationException if the layout has no axle with this
                // position's number.
                var axle = vehicleLayoutAxles.Where(x => x.AxleNumber == vehicleLayoutMountingPosition.AxleNumber).First();
                // On a steer axle the dual stays null. Elsewhere it is the detail at the
                // position's dual code, or null if that position was not inspected.
                var dual = self.Details.FirstOrDefault(x => x.MountingPositionCode == vehicleLayoutMountingPosition.CodeDual && !axle.IsSteerAxle());
                vehicleConditionLookups.Standard = GetAxleSpecificOrDefaultStandard(vehicleConditionLookups.Standards, vehicleLayoutMountingPosition.AxleNumber);
                
                if (conditionType == ConditionType.Warning)
                {
                    conditionCount += untrackedInspectionDetail.TotalWarningConditions(dual, vehicleConditionLookups);
                }
                else
                {
                    conditionCount += untrackedInspectionDetail.TotalCriticalConditions(dual, vehicleConditionLookups);
                }
            }
            // The double total is rounded half away from zero, so 2.5 becomes 3 and 1.5 becomes 2.
            return (int)Math.Round((decimal)conditionCount, MidpointRounding.AwayFromZero);
        }

        private static int GetInServiceTireConditionCount(UntrackedInspection self, ConditionType conditionType, VehicleConditionLookups vehicleConditionLookups, IEnumerable<VehicleLayoutMountingPosition> mountingPositions)
        {
            var conditionCount = 0.0;

            foreach (UntrackedInspectionDetail untrackedInspectionDetail in self.Details)
            {
                if (!untrackedInspectionDetail.IsSpareTireInspectionDetail())
                {
                    var mountingPosition = mountingPositions.FirstOrDefault(mp => mp.MountingPositionCode == untrackedInspectionDetail.MountingPositionCode);
                    // The axle standard must be set before the checks below, because the
                    // conditions they build read it.
                    vehicleConditionLookups.Standard = GetAxleSpecificOrDefaultStandard(vehicleConditionLookups.Standards, mountingPosition.AxleNumber);

                    if (conditionType == ConditionType.Warning)
                    {
                        conditionCount += untrackedInspectionDetail.TotalInServiceTireWarningContitions(vehicleConditionLookups);
                    }
                    else
                    {
                        conditionCount += untrackedInspectionDetail.HasInServiceTireCriticalConditions(vehicleConditionLookups) ? 1 : 0;
                    }
                }
            }

            return (int)Math.Round((decimal)conditionCount, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Any status other than the four mapped ones throws NotSupportedException.
        /// </summary>
        private static string GetInspectionStatusToColor(InspectionStatus status)
        {
            switch (status)
            {
                case InspectionStatus.Critical: return "#CF3135";
                case InspectionStatus.Warning: return "#FF8B03";
                case InspectionStatus.CompleteWithNoCondition: return "#00801A";
                case InspectionStatus.Spare: return "#000000";
                default: throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Picks which count the shared loops add: Warning adds warning counts, and any other value
        /// adds critical counts.
        /// </summary>
        public enum ConditionType
        {
            ImmediateAction,
            Warning
        }
    }
}
