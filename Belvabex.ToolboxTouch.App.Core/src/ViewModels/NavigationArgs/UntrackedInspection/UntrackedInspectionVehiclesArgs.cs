/*
 * Opens the untracked inspection vehicle list for a fleet and depot, optionally with a vehicle
 * already chosen.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection
{
    public class UntrackedInspectionVehiclesArgs
    {
        public UntrackedInspectionVehiclesArgs(int fleetId, int depotId, bool isAllowLandscapeMode, int? selectedVehicleId = null)
        {
            FleetId = fleetId;
            DepotId = depotId;
            // The optional id is stored as given, so it stays null when the caller omits it.
            SelectedVehicleIdFromDepotPage = selectedVehicleId;
            IsAllowLandscapeMode = isAllowLandscapeMode;
        }

        public int FleetId { get; }
        public int DepotId { get; }
        public int? SelectedVehicleIdFromDepotPage { get; }

        /// <summary>
        /// This is the only settable property, so the landscape setting can change after
        /// construction.
        /// </summary>
        public bool IsAllowLandscapeMode { get; set; }
    }
}
