/*
 * Maps a Tirematics sensor of a depot to a SQLite table, keyed by an integer Id, with SensorId as
 * a separate string identifier. Status is stored as a plain int, so enum values are cast in and
 * out, and numbers outside the enum pass unchecked.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A Tirematics pressure sensor of a depot; Status holds a TirematicsSensorStatus value.
    /// </summary>
    public class TirematicsSensor : ValidatableBindableBase, IHasId, IIsUpdated, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        [MaxLength(50)]
        public string SensorId { get; set; }
        public int FleetDepotId { get; set; }
        public int Status { get; set; }
        public bool Connectivity { get; set; }
        /// <summary>
        /// Nullable, so a sensor can be stored with no solution device linked.
        /// </summary>
        public int? TirematicsSolutionDeviceId { get; set; }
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
