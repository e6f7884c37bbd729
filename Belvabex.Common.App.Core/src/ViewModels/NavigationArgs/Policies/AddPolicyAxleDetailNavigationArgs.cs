using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.Common.App.Core.ViewModels.NavigationArgs.Policies
{
    /// <summary>
    /// Opens the per-axle step of adding a policy. HasPresetDetails is true when the policy
    /// came with preset values (an existing policy or vehicle).
    /// </summary>
    public class AddPolicyAxleDetailNavigationArgs
    {
        public AddPolicyAxleDetailNavigationArgs(int fleetId, IVehicleDefaults policy, bool hasPresetDetails)
        {
            FleetId = fleetId;
            Policy = policy;
            HasPresetDetails = hasPresetDetails;
        }

        public int FleetId { get; }

        public IVehicleDefaults Policy { get; }

        public bool HasPresetDetails { get; }
    }
}
