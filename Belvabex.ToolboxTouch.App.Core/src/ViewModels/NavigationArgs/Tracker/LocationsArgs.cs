/*
 * Carries the fleet id that a locations screen needs when it opens.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker
{
    public class LocationsArgs
    {
        public LocationsArgs(int fleetId)
        {
            FleetId = fleetId;
        }

        public int FleetId { get; set; }
    }
}
