using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.Common.App.Core.ViewModels.Profile
{
    /// <summary>
    /// Result of the policy pages that also carries the whole policy, for a vehicle policy that
    /// is kept on the vehicle rather than saved as a fleet policy. Empty when the user discarded.
    /// </summary>
    public class FullPolicyNavigationReturnArgs : PolicyNavigationReturnArgs
    {
        public FullPolicyNavigationReturnArgs()
        {
        }

        public FullPolicyNavigationReturnArgs(int fleetVehicleDefaultId, IVehicleDefaults vehicleDefault)
            : base(fleetVehicleDefaultId)
        {
            VehicleDefault = vehicleDefault;
        }

        public IVehicleDefaults VehicleDefault { get; }
    }
}
