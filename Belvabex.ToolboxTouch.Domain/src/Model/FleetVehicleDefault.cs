/*
 * Holds a fleet's default limits and pressure settings for one fleet vehicle layout, with an
 * optional link to a size group ref by id. The mismatch and axle-difference values are each kept
 * in two columns, one of them in bar. The ignored properties are navigation objects and lists that
 * the loading code fills; SQLite neither stores nor loads them.
 */
using System.Collections.Generic;
using SQLite;
using System;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetVehicleDefault : ValidatableBindableBase, IVehicleDefaults, IVehiclePressureDefaults, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
        public byte? WarningLimit { get; set; }
        public byte? CriticalLimit { get; set; }
        public double? MaxPressureMismatch { get; set; }

        public int FleetVehicleLayoutId { get; set; }
        public int? FleetVehicleSizeGroupRefId { get; set; }

        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        public int? NoOfDaysVehicleNotSeen { get; set; }
        public double? PressureDiffAcrossAxle { get; set; }

        /// <summary>
        /// These are separate columns from the values above, and nothing here converts one into the
        /// other, so whoever writes the row must set both.
        /// </summary>
        public double? PressureDiffAcrossAxleInBar { get; set; }
        public double? MaxPressureMismatchInBar { get; set; }

        [Ignore]
        public FleetVehicleSizeGroupRef FleetVehicleSizeGroupRef { get; set; }

        [Ignore]
        public FleetVehicleLayout FleetVehicleLayout { get; set; }
        /// <summary>
        /// Neither list is stored, and both stay null until assigned; one is typed by the
        /// interface, the other by the concrete standard class.
        /// </summary>
        [Ignore]
        public List<IVehicleStandard> VehicleDefaultStandards { get; set; }

        [Ignore]
        public List<FleetVehicleDefaultStandard> FleetVehicleDefaultStandards { get; set; }
    }
}
