/*
 * A sqlite-net row holding one history point for a tire on a vehicle at an inspection: a date, an
 * odometer reading, an hours reading and an RTD value, all nullable. Nullable flags record
 * tracking by mileage, by hours, or leave both unset.
 */
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System;

namespace Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model
{
    public class TirePerformanceHistory : IHasId
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int PerformanceTrackingInspectionID { get; set; }
        public int VehicleId { get; set; }
        public int PerformanceTrackingTireId { get; set; }
        public DateTime? DateValue { get; set; }
        public double? OdometerReadingValue { get; set; }
        public double? OdometerByHoursReadingValue { get; set; }
        public double ? RTDValue { get; set; }
        public bool? IsTrackByMileage { get; set; }
        public bool? IsTrackByHours { get; set; }     
    }
}
