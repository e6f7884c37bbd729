/*
 * Bundles a PerformanceTrackingStatus with the tire, its fitment odometer reading and the last
 * inspection RTD, which is nullable.
 */
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;

namespace Belvabex.ToolboxTouch.Domain.PerformanceTracking.Result
{
    public class PerformanceTrackingStatusResult
    {
        public PerformanceTrackingStatus Status {get;set;}
        public PerformanceTrackingTire Tire { get; set; }
        public PerformanceTrackingOdometerReading FitmentOdometer { get; set; }
        public double? LastInspectionRTD { get; set; }
    }
}
