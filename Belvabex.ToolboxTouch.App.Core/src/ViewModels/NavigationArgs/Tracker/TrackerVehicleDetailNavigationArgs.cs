/*
 * Carries the vehicle id used to open a vehicle detail screen.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker
{
    public class TrackerVehicleDetailNavigationArgs
    {
        public TrackerVehicleDetailNavigationArgs(int vehicleId)
        {
            VehicleId = vehicleId;
        }

        public int VehicleId { get; set; }
    }
}
