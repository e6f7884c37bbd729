/*
 * Navigation input for the tire performance page: the tracking tire plus the cell's odometer,
 * hours-based odometer and current tread depth. Each number is nullable, since the active state
 * passes null odometer values when the cell has no reading.
 */
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Args
{
	public class TirePerformanceNavigationArgs
	{
        public TirePerformanceNavigationArgs(PerformanceTrackingTire performanceTrackingTire,
	        double? odometer, double? odometerByHours, double? currentRTD)
        {
	        PerformanceTrackingTire = performanceTrackingTire;
	        Odometer = odometer;
	        OdometerByHours = odometerByHours;
	        CurrentRTD = currentRTD;
        }

		public PerformanceTrackingTire PerformanceTrackingTire { get; set; }
		public double? Odometer { get; set; }
		public double? OdometerByHours { get; set; }
		public double? CurrentRTD { get; set; }
	}
}
