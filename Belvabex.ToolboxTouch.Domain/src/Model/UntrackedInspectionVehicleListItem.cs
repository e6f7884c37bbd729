/*
 * Vehicle list entry for untracked inspections that also serves as a pressure-defaults and
 * last-inspection source through its interfaces. The limits and mismatch values are nullable and
 * stay null until filled. LastInspectionDateTime and its text form are set independently.
 */
using SQLite;
using System;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UntrackedInspectionVehicleListItem : IVehiclePressureDefaults, ILastInspectionDateTime
    {
        public int Id { get; set; }

        public string Number { get; set; }

        public string MakerName { get; set; }

        public string ModelName { get; set; }

        public int VehicleLayoutId { get; set; }

        public int DepotId { get; set; }
        public DateTime? LastInspectionDateTime { get; set; }
        public string LastInspectionDateTimeText { get; set; }
        public bool IsTirematicsEquipped { get; set; }
        public int? FleetVehicleDefaultId { get; set; }
        public byte? WarningLimit { get; set; }
        public byte? CriticalLimit { get; set; }

        public double? MaxPressureMismatch { get; set; }
        public double? PressureDiffAcrossAxle { get; set; }

        /// <summary>
        /// Builds a new FleetVehicleDefault from only the four limit values, leaving its other
        /// members at their defaults. A null list item throws NullReferenceException, because each
        /// value is read from it.
        /// </summary>
        public static implicit operator FleetVehicleDefault(UntrackedInspectionVehicleListItem pressureDefaults)
        {
            return new FleetVehicleDefault
            {
                WarningLimit = pressureDefaults.WarningLimit,
                CriticalLimit = pressureDefaults.CriticalLimit,
                MaxPressureMismatch = pressureDefaults.MaxPressureMismatch,
                PressureDiffAcrossAxle = pressureDefaults.PressureDiffAcrossAxle
            };
        }
    }
}
