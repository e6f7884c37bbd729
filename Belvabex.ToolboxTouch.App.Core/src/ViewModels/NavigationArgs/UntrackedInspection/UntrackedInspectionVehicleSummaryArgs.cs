/*
 * Passes a vehicle id and its IsTirematicsEquipped flag to a vehicle summary screen. Both values
 * are read-only.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection
{
    public class UntrackedInspectionVehicleSummaryArgs
    {
        public UntrackedInspectionVehicleSummaryArgs(int vehicleId, bool isTirematicsEquipped)
        {
            VehicleId = vehicleId;
            IsTirematicsEquipped = isTirematicsEquipped;
        }

        public int VehicleId { get; }
        public bool IsTirematicsEquipped { get; }
    }
}
