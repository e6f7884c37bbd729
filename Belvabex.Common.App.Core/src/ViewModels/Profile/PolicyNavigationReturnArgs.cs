namespace Belvabex.Common.App.Core.ViewModels.Profile
{
    /// <summary>
    /// Result of the policy pages: the id of the fleet policy to show, or no id when the user
    /// left without one.
    /// </summary>
    public class PolicyNavigationReturnArgs
    {
        public PolicyNavigationReturnArgs()
        {
        }

        public PolicyNavigationReturnArgs(int fleetVehicleDefaultId)
        {
            FleetVehicleDefaultId = fleetVehicleDefaultId;
        }

        public int? FleetVehicleDefaultId { get; }
    }
}
