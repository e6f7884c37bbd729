using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.Common.App.Core.ViewModels.NavigationArgs.Policies
{
    /// <summary>
    /// Opens the add-policy page for a fleet. Policy is null for a new fleet policy; otherwise it
    /// is the fleet policy or the vehicle whose values are preset.
    /// </summary>
    public class AddPolicyNavigationArgs
    {
        public AddPolicyNavigationArgs(int fleetId, IVehicleDefaults policy)
        {
            FleetId = fleetId;
            Policy = policy;
        }

        public int FleetId { get; }

        public IVehicleDefaults Policy { get; }
    }
}
