/*
 * Groups vehicles under a title taken from a FleetVehicleType and sorts the groups by that title.
 * The implicit conversion copies Id, VehicleLayoutName and VehicleLayoutId, and leaves Vehicles
 * null.
 */
using System.Collections.Generic;

using System;
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetVehicleTypeCategory : BindableBase, IComparable<FleetVehicleTypeCategory>
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int VehicleLayoutId { get; set; }
        public IEnumerable<Vehicle> Vehicles { get; set; }

        /// <summary>
        /// Snapshots VehicleLayoutName at conversion time, so later name changes on the source do
        /// not reach Title. A null source throws.
        /// </summary>
        public static implicit operator FleetVehicleTypeCategory(FleetVehicleType fleetVehicleType)
            => new FleetVehicleTypeCategory { Id = fleetVehicleType.Id, Title = fleetVehicleType.VehicleLayoutName, VehicleLayoutId = fleetVehicleType.VehicleLayoutId };
         
        /// <summary>
        /// string.CompareTo compares using the current culture. A null Title here throws, and so
        /// does a null other.
        /// </summary>
        public int CompareTo(FleetVehicleTypeCategory other) => Title.CompareTo(other.Title);
    }
}
