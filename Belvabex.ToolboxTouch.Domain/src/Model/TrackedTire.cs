/*
 * A stored record for one individually tracked tyre. It holds its identifiers, depot, status and
 * damage, its DOT week and year (and those of the last retread), and two stock snapshots (initial
 * and current), each a date and two tread readings. It also holds the latest usage figures, a
 * MountGUID that links it to mount rows, and sync and audit fields. FleetNewTire and FleetRetread
 * are carried in memory only.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A tyre tracked individually through its life, identified by its tyre number. Status holds a TrackedTireStatus value.
    /// </summary>
    public class TrackedTire : ValidatableBindableBase, IHasId, IIsUpdated, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        [MaxLength(50)]
        public string TireNumber { get; set; }
        [MaxLength(50)]
        public string SecondaryId { get; set; }
        public int FleetNewTireId { get; set; }
        public int FleetDepotId { get; set; }
        /// <summary>
        /// Stored as a single byte, so every status value must fit in 0 to 255.
        /// </summary>
        public byte Status { get; set; }
        public int? DamageId { get; set; }
        public bool IsUnknownTire { get; set; }
        public bool IsPurchasedAsNewTire { get; set; }
        public double? OTD { get; set; }
        /// <summary>
        /// Each week is stored apart from its year, and both are nullable; a null in either leaves
        /// the DOT date unknown.
        /// </summary>
        public int? DOTWeek { get; set; }
        public int? DOTYear { get; set; }
        public int? LastRetreadDOTWeek { get; set; }
        public int? LastRetreadDOTYear { get; set; }
        /// <summary>
        /// The initial stock date and readings sit apart from the current stock date and readings,
        /// so the current values can change while the first values stay.
        /// </summary>
        public DateTime? InitialStockDateTime { get; set; }
        public double? InitialStockRtd1 { get; set; }
        public double? InitialStockRtd2 { get; set; }
        [MaxLength(50)]
        public string MountGUID { get; set; }
        public DateTime? StockDateTime { get; set; }
        public double? StockRtd1 { get; set; }
        public double? StockRtd2 { get; set; }
        public double? LastInspectionAvgRTD { get; set; }
        public double? ActualMileage { get; set; }
        public double? ActualHours { get; set; }
        public DateTime? LastTouchDate { get; set; }
        [MaxLength(500)]
        public string ImagePath { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }
        [MaxLength(50)]
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        /// <summary>The number the screens show for the tyre.</summary>
        [Ignore]
        public string DisplayTireNumber => TireNumber;
        /// <summary>
        /// Ignored by sqlite-net, so both objects are null after a load until other code assigns
        /// them.
        /// </summary>
        [Ignore]
        public FleetNewTire FleetNewTire { get; set; }
        [Ignore]
        public FleetRetread FleetRetread { get; set; }
    }
}
