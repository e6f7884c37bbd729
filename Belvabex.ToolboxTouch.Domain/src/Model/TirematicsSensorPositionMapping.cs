/*
 * A stored record that ties one mounting position code on one vehicle to a sensor, with the last
 * pressure read and when it was read. The sqlite-net attributes map it to a table. Id is the key,
 * and the MaxLength values size the text columns. The IsDeleted and IsUpdated flags and the audit
 * fields travel with the row. SensorId is not a column.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Which Tirematics sensor sits at which mounting position of a vehicle, with its last reading.
    /// </summary>
    public class TirematicsSensorPositionMapping : ValidatableBindableBase, IHasId, IIsUpdated, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int IndividualVehicleId { get; set; }
        [MaxLength(10)]
        public string MountingPositionCode { get; set; }
        /// <summary>
        /// Nullable, so a row can exist for a position that has no sensor assigned.
        /// </summary>
        public int? TirematicsSensorId { get; set; }
        /// <summary>
        /// sqlite-net skips this property, so a row read from the database always has SensorId null
        /// until code sets it.
        /// </summary>
        [Ignore]
        public string SensorId { get; set; }
        public DateTime? LastInspectionDateTime { get; set; }
        public double? Pressure { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }
        [MaxLength(50)]
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
    }
}
