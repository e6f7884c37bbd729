/*
 * Carries the fleet id used to open the tracked tire database screen.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker
{
    public class TrackedTireDatabaseNavigationParameter
    {
        public TrackedTireDatabaseNavigationParameter(int fleetId)
        {
            FleetId = fleetId;
        }

        public int FleetId { get; set; }
    }
}
