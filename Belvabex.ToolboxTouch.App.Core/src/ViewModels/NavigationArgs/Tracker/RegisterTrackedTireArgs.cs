/*
 * Holds the fleet, an optional depot that may be null, the tire name, and whether several tires
 * are being registered. All values can be changed after construction.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker
{
    public class RegisterTrackedTireArgs
    {
        public RegisterTrackedTireArgs(int fleetId, int? depotId, string tireName, bool isRegisteringMultipleTires)
        {
            FleetId = fleetId;
            DepotId = depotId;
            TireName = tireName;
            IsRegisteringMultipleTires = isRegisteringMultipleTires;
        }

        public int FleetId { get; set; }
        public int? DepotId { get; set; }
        public string TireName { get; set; }
        public bool IsRegisteringMultipleTires { get; set; }
    }
}
