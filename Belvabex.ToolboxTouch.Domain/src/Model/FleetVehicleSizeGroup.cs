/*
 * Attaches a size group ref to one fleet vehicle and marks it soft-deleted through IsDeleted.
 * Through the shared interface it exposes the same layout and permitted-size navigation as
 * FleetVehicleSizeGroupRef. These navigation objects are ignored by SQLite and are filled by the
 * loading code.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetVehicleSizeGroup : ValidatableBindableBase, IHasFleetVehicleLayoutWithPermittedTireSizes, IHasId
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int FleetVehicleId { get; set; }
        /// <summary>
        /// Nullable, so a vehicle's row can exist without pointing at any ref;
        /// FleetVehicleSizeGroupRef then has nothing to resolve.
        /// </summary>
        public int? FleetVehicleSizeGroupRefId { get; set; }
        public bool IsDeleted { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        [Ignore]
        public FleetVehicleLayout FleetVehicleLayout { get; set; }
        [Ignore]
        public IEnumerable<FleetVehiclePermittedSize> FleetVehiclePermittedSizes { get; set; }
        [Ignore]
        public FleetVehicleSizeGroupRef FleetVehicleSizeGroupRef { get; set; }
    }
}
