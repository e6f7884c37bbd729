/*
 * A sqlite-net row for one tire tracked on a vehicle. It holds fitment tread depth, position code,
 * cost and currency id, an IsRetread flag beside nullable FleetNewTire and FleetRetread ids, and a
 * link to the fitment odometer reading. Its IsUpdated property satisfies IIsUpdated.
 */
using System;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model
{
    public class PerformanceTrackingTire : IHasId, IIsUpdated
    {
        [PrimaryKey]
        public int Id { get; set; }
        public bool IsRetread { get; set; }
        public int IndividualVehicleId { get; set; }
        public int? FleetNewTireId { get; set; }
        public int? FleetRetreadId { get; set; }
        public int? FitmentPerformanceTrackingOdometerReadingId { get; set; }
        public int? PriceCurrencyId { get; set; }
        public double? FitmentTreadDepth { get; set; }
        public string MountingPositionCode { get; set; }
        public double? Cost { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }

        /// <summary>
        /// The three [Ignore] objects are not persisted by SQLite; they mirror FleetNewTireId,
        /// FleetRetreadId and FitmentPerformanceTrackingOdometerReadingId, and must be filled by
        /// whatever code loads the row.
        /// </summary>
        [Ignore]
        public FleetNewTire FleetNewTire { get; set; }

        [Ignore]
        public FleetRetread FleetRetread { get; set; }

        [Ignore]
        public PerformanceTrackingOdometerReading FitmentPerformanceTrackingOdometerReading { get; set; }
    }
}
