/*
 * Records one tire size permitted on one axle of a size group ref, keyed by
 * FleetVehicleSizeGroupRefId and AxleCode. Only SizeId reaches SQLite.
 */
using System;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetVehiclePermittedSize : ValidatableBindableBase,  IHasId
    {

        [PrimaryKey]
        public int Id { get; set; }
        public int FleetVehicleSizeGroupRefId { get; set; }
        public string AxleCode { get; set; }
        public int SizeId { get; set; }
        /// <summary>
        /// Ignored by SQLite, so it stays null after a load until code resolves it from SizeId.
        /// </summary>
        [Ignore]
        public Size Size { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
    }
}
