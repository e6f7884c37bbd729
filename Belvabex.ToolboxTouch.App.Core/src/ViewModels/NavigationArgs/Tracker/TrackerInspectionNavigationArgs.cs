/*
 * Identifies the vehicle and mounting position for an inspection screen. The position code can
 * only be changed from inside this assembly.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker
{
    public class TrackerInspectionNavigationArgs
    {
        public TrackerInspectionNavigationArgs(int individualVehicleId, string mountingPositionCode)
        {
            IndividualVehicleId = individualVehicleId;
            MountingPositionCode = mountingPositionCode;
        }

        public int IndividualVehicleId { get; set; }
        public string MountingPositionCode { get; internal set; }
    }
}
