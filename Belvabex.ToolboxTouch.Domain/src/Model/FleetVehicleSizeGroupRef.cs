/*
 * Stores a size group tied to one fleet vehicle layout. It is a plain class with no binding base.
 * It acts as the hub that permitted sizes, vehicle defaults and per-vehicle size groups point back
 * to.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using SQLite;
using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetVehicleSizeGroupRef : IHasFleetVehicleLayoutWithPermittedTireSizes, IHasId
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int FleetVehicleLayoutId  { get; set; }
        public bool IsDeleted { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        /// <summary>
        /// These ignored collections are the reverse side of the FleetVehicleSizeGroupRefId columns
        /// in FleetVehiclePermittedSize, FleetVehicleDefault and FleetVehicleSizeGroup; loading
        /// code must fill them.
        /// </summary>
        [Ignore]
        public IEnumerable<FleetVehiclePermittedSize> FleetVehiclePermittedSizes { get; set; }
        [Ignore]
        public FleetVehicleLayout FleetVehicleLayout { get; set; }
        [Ignore]
        public IEnumerable<FleetVehicleDefault> FleetVehicleDefaults { get; set; }
        [Ignore]
        public IEnumerable<FleetVehicleSizeGroup> FleetVehicleSizeGroups { get; set; }

    }
}
