/*
 * A sqlite-net row for one odometer reading on a vehicle, with audit fields and an IsDeleted flag.
 * Each measure appears as a distance value and a ByHours counterpart (Odometer, Delta and
 * IsDamaged each have one), all nullable so either side can be absent.
 */
using System;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model
{
    public class PerformanceTrackingOdometerReading : IHasId
    {
        [PrimaryKey]
        public int Id { get; set; }

        public double? Odometer { get; set; }
        public double? OdometerByHours { get; set; }

        public double? Delta { get; set; }
        public double? DeltaByHours { get; set; }

        public int IndividualVehicleId { get; set; }
        public DateTime? OdometerDate { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        public bool IsDeleted { get; set; }
        public bool? IsDamaged { get; set; }
        public bool? IsDamagedByHours { get; set; }
    }
}
