/*
 * Mutable data passed to and returned by the start-tracking page. The constructor sets the size,
 * odometer and tire. The fleet, vehicle and tread depth stay at their defaults of zero, zero and
 * null until set.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Args
{
    public class StartPerformanceTrackingData
    {
        public StartPerformanceTrackingData(Size permittedTireSize,
            PerformanceTrackingOdometerReading currentOdometer, PerformanceTrackingTire tire)
        {
            PermittedTireSize = permittedTireSize;
            TrackingTire = tire;
            CurrentOdometerReading = currentOdometer;
        }

        public int FleetId { get; set; }
        public int VehicleId { get; set; }
        public double? TreadDepth { get; set; }
        public PerformanceTrackingOdometerReading CurrentOdometerReading { get; set; }
        public PerformanceTrackingTire TrackingTire { get; set; }
        public Size PermittedTireSize { get; set; }
    }
}
