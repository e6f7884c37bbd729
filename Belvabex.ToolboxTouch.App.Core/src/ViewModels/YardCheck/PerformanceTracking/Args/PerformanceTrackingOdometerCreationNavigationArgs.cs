/*
 * Navigation input for the odometer creation page: the vehicle's Id and its current odometer
 * reading, which the handler passes as null when none exists for today.
 */
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Args
{
    public class PerformanceTrackingOdometerCreationNavigationArgs
    {
        public PerformanceTrackingOdometerCreationNavigationArgs(int individualVehicleId, PerformanceTrackingOdometerReading odometer)
        {
            IndividualVehicleId = individualVehicleId;
            Odometer = odometer;
        }

        public int IndividualVehicleId { get; }
        public PerformanceTrackingOdometerReading Odometer { get; }
    }
}
