/*
 * Builds pressure, tread depth, damage and valve cap condition objects for one inspected tire
 * record and adds up their critical and warning counts. There are two families of methods. The
 * dual-aware ones pair a tire with its dual partner and read only the first tread depth, while the
 * in-service ones ignore the dual, read all four depths and leave out the valve cap. Every
 * condition that reads a standard takes it from the lookups' Standard property, so callers must
 * set that property for the tire's axle first. The remaining helpers turn the record into display
 * text and flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods
{
    public static class UntrackedInspectionDetailExtensionMethods
    {
        /// <summary>
        /// Only the first tread depth of the tire and of its dual is copied in, and a null dual
        /// leaves the dual depth null.
        /// </summary>
        internal static TreadDepthCondition GetTreadDepthCondition(this UntrackedInspectionDetail self, VehicleConditionLookups vehicleConditionLookups, UntrackedInspectionDetail dual)
        {
            var treadDepthCondition = TreadDepthCondition.Get(vehicleConditionLookups.Standard);
            treadDepthCondition.CurrentDepths.DepthOne = self?.RTD1;
            treadDepthCondition.DualDepths.DepthOne = dual?.RTD1;
            return treadDepthCondition;
        }

        /// <summary>
        /// A null dual passes a null dual pressure, while the inaccessible valve flag is always
        /// read from the tire itself.
        /// </summary>
        internal static PressureCondition GetPressureCondition(this UntrackedInspectionDetail self, VehicleConditionLookups vehicleConditionLookups, UntrackedInspectionDetail dual)
        {
            var pressureCondition = PressureCondition.Get(vehicleConditionLookups.Standard, vehicleConditionLookups.Defaults);
            pressureCondition.UpdateCurrentValue(self?.Pressure);
            pressureCondition.UpdateDualValue(dual?.Pressure);
            pressureCondition.UpdateInaccessibleValveValue(self.InAccessibleValve);
            return pressureCondition;
        }

        /// <summary>
        /// Returns null, which the totals count as 0, when the lookups hold no damages or the tire
        /// has no damage id. When both exist, First throws InvalidOperationException if no listed
        /// damage carries that id.
        /// </summary>
        internal static DamageCondition GetDamageCondition(this UntrackedInspectionDetail self, VehicleConditionLookups vehicleConditionLookups)
        {
            bool conditionFound = vehicleConditionLookups.Damages != null && vehicleConditionLookups.Damages.Count > 0;
            if (conditionFound && self.DamageId.HasValue)
            {
                var damage = vehicleConditionLookups.Damages.First(d => d.Id == self.DamageId);
                return new DamageCondition(damage);
            }
            return null;
        }

        internal static ValveCapCondition GetValveCapCondition(this UntrackedInspectionDetail self)
        {
            return new ValveCapCondition(self);
        }

        /// <summary>
        /// Adds the critical counts of the four dual-aware conditions, with a null condition adding
        /// 0. The conditions are rebuilt on every call, so the lookups' Standard must already match
        /// this tire's axle.
        /// </summary>
        internal static double TotalCriticalConditions(this UntrackedInspectionDetail self, UntrackedInspectionDetail dual, VehicleConditionLookups vehicleConditionLookups)
        {
            return
            (GetPressureCondition(self, vehicleConditionLookups, dual)?.CriticalConditionCount ?? 0) +
            (GetTreadDepthCondition(self, vehicleConditionLookups, dual)?.CriticalConditionCount ?? 0) +
            (GetDamageCondition(self, vehicleConditionLookups)?.CriticalConditionCount ?? 0) +
            (GetValveCapCondition(self)?.CriticalConditionCount ?? 0);
        }

        internal static double TotalWarningConditions(this UntrackedInspectionDetail self, UntrackedInspectionDetail dual, VehicleConditionLookups vehicleConditionLookups)
        {
            return
            (GetPressureCondition(self, vehicleConditionLookups, dual)?.WarningConditionCount ?? 0) +
            (GetTreadDepthCondition(self, vehicleConditionLookups, dual)?.WarningConditionCount ?? 0) +
            (GetDamageCondition(self, vehicleConditionLookups)?.WarningConditionCount ?? 0) +
            (GetValveCapCondition(self)?.WarningConditionCount ?? 0);
        }

        /// <summary>
        /// Unlike GetPressureCondition, no dual pressure or valve flag is set, so only the tire's
        /// own pressure is judged.
        /// </summary>
        internal static PressureCondition GetInServiceTirePressureCondition(this UntrackedInspectionDetail self, VehicleConditionLookups vehicleConditionLookups)
        {
            var pressureCondition = PressureCondition.Get(vehicleConditionLookups.Standard, vehicleConditionLookups.Defaults);
            pressureCondition.UpdateCurrentValue(self?.Pressure);
            return pressureCondition;
        }

        internal static TreadDepthCondition GetInServiceTireTreadDepthCondition(this UntrackedInspectionDetail self, VehicleConditionLookups vehicleConditionLookups)
        {
            var treadDepthCondition = TreadDepthCondition.Get(vehicleConditionLookups.Standard);
            treadDepthCondition.CurrentDepths.DepthOne = self?.RTD1;
            treadDepthCondition.CurrentDepths.DepthTwo = self?.RTD2;
            treadDepthCondition.CurrentDepths.DepthThree = self?.RTD3;
            treadDepthCondition.CurrentDepths.DepthFour = self?.RTD4;
            return treadDepthCondition;
        }

        /// <summary>
        /// Leaves out the valve cap and is true once the summed critical counts of pressure, all
        /// four depths and damage exceed zero.
        /// </summary>
        internal static bool HasInServiceTireCriticalConditions(this UntrackedInspectionDetail self, VehicleConditionLookups vehicleConditionLookups)
        {
            return
            (GetInServiceTirePressureCondition(self, vehicleConditionLookups)?.CriticalConditionCount ?? 0) +
            (GetInServiceTireTreadDepthCondition(self, vehicleConditionLookups)?.CriticalConditionCount ?? 0) +
            (GetDamageCondition(self, vehicleConditionLookups)?.CriticalConditionCount ?? 0) > 0;
        }

        internal static bool HasInServiceTireWarningConditions(this UntrackedInspectionDetail self, VehicleConditionLookups vehicleConditionLookups)
        {
            return
            (GetInServiceTirePressureCondition(self, vehicleConditionLookups)?.WarningConditionCount ?? 0) +
            (GetInServiceTireTreadDepthCondition(self, vehicleConditionLookups)?.WarningConditionCount ?? 0) +
            (GetDamageCondition(self, vehicleConditionLookups)?.WarningConditionCount ?? 0) > 0;
        }

        /// <summary>
        /// Yields 1 only for a tire that has warnings and no critical condition, and 0 otherwise.
        /// Each tire therefore adds at most one warning, and a critical tire counts only on the
        /// critical side. For example, critical 0 with warning 3 gives 1, and critical 1 with
        /// warning 3 gives 0.
        /// </summary>
        internal static double TotalInServiceTireWarningContitions(this UntrackedInspectionDetail self, VehicleConditionLookups vehicleConditionLookups)
        {
            double totalWarningCondition = 0;
            if (!self.HasInServiceTireCriticalConditions(vehicleConditionLookups) && self.HasInServiceTireWarningConditions(vehicleConditionLookups))
            {
                totalWarningCondition += 1;
            }

            return totalWarningCondition;
        }

        /// <summary>
        /// Each service code is cast to the SuggestedServices enum, mapped to its resource code and
        /// loaded through the resource loader. The texts are joined with a comma and a space, so
        /// two services give "first, second". A null or empty list gives an empty string.
        /// </summary>
        internal static string GetSuggestedServicesResourceValue(this UntrackedInspectionDetail self, IResourceLoader resourceLoader)
        {
            string suggestedServices = String.Empty;
            if (self.SuggestedServices?.Any() == true)
            {
                var serviceList = new List<string>();
                foreach (var service in self.SuggestedServices)
                {
                    var resourceCode = EnumHelper.GetResourceCode((SuggestedServices)service.SuggestedService);
                    serviceList.Add(resourceLoader.GetString(resourceCode));
                }
                suggestedServices = String.Join(", ", serviceList);
            }
            return suggestedServices;
        }

        /// <summary>
        /// Gives an empty string when the tire has no new-tire id or the list is null or empty, but
        /// null when no listed tire has that id.
        /// </summary>
        internal static string GetCasingProductName(this UntrackedInspectionDetail self, IEnumerable<FleetNewTire> fleetNewTires)
        {
            var casingProductName = string.Empty;
            if (self.FleetNewTireId != null && fleetNewTires?.Any() == true)
            {
                casingProductName = fleetNewTires.FirstOrDefault(c => c.Id == self.FleetNewTireId.Value)?.ProductName;
            }
            return casingProductName;
        }

        /// <summary>
        /// Only a tire flagged as a retread with a retread id gets text: the product name followed
        /// by the life in brackets, so product P with Life 2 gives "P (2)". If no retread matches
        /// the id, the name part is empty and the result is " (2)".
        /// </summary>
        internal static string GetRetreadProductNameWithCount(this UntrackedInspectionDetail self, IEnumerable<FleetRetread> fleetRetreads)
        {
            var retreadProductName = string.Empty;
            if (self.IsRetread == true)
            {
                if (self.FleetRetreadId != null && fleetRetreads?.Any() == true)
                {
                    var fleetRetread = fleetRetreads.FirstOrDefault(c => c.Id == self.FleetRetreadId.Value);
                    retreadProductName = $"{fleetRetread?.ProductName} ({self.Life})";
                }
            }
            return retreadProductName;
        }

        internal static bool HasPhoto(this UntrackedInspectionDetail self)
        {
            return !string.IsNullOrEmpty(self?.ImagePath);
        }

        internal static bool HasComment(this UntrackedInspectionDetail self)
        {
            return !string.IsNullOrEmpty(self?.Comments);
        }

        /// <summary>
        /// Compares against SP ignoring case, so "sp" also counts as a spare, and a null mounting
        /// position code throws.
        /// </summary>
        internal static bool IsSpareTireInspectionDetail(this UntrackedInspectionDetail self)
        {
            return self.MountingPositionCode.Equals("SP", StringComparison.OrdinalIgnoreCase);
        }
    }
}
