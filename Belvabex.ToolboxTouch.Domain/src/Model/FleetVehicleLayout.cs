/*
 * Links a fleet to a vehicle layout by id and marks it soft-deleted through IsDeleted, which
 * starts false. It derives from BindableBase only, unlike the validatable models beside it.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetVehicleLayout : BindableBase, IHasDeleteFlag,IHasId
    {
        [PrimaryKey]
        public int Id {  get; set; }
        public int FleetId { get; set; }
        public int VehicleLayoutId { get; set; }
        public bool IsDeleted { get; set; } = false;
        public DateTime LastUpdateDateTime { get; set; }
        /// <summary>
        /// Not stored; it must be loaded separately through VehicleLayoutId.
        /// </summary>
        [Ignore]
        public VehicleLayout VehicleLayout { get; set; }

    }
}
