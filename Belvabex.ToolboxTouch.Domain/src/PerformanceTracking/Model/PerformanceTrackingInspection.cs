/*
 * A sqlite-net table row that links one odometer reading, one tracked tire and one untracked
 * inspection detail by id, with audit fields and an IsDeleted flag. The two [Ignore] navigation
 * properties are not stored, so after a load they stay null until other code fills them from the
 * ids.
 */
using System;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model
{
    public class PerformanceTrackingInspection : IHasId
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int PerformanceTrackingOdometerReadingId { get; set; }
        public int PerformanceTrackingTireId { get; set; }
        public int UntrackedVehicleInspectionDetailId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        public bool IsDeleted { get; set; }

        [Ignore]
        public PerformanceTrackingOdometerReading PerformanceTrackingOdometerReading { get; set; }

        [Ignore]
        public PerformanceTrackingTire PerformanceTrackingTire { get; set;}
    }
}
