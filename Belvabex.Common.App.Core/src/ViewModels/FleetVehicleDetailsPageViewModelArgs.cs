/*
 * Carries the inputs for opening the fleet vehicle details page: the fleet, an optional vehicle
 * type id and whether editing is blocked, all fixed at construction.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.Common.App.Core.ViewModels
{
    public class FleetVehicleDetailsPageViewModelArgs
    {
        public FleetVehicleDetailsPageViewModelArgs(Fleet fleet, int? fleetVehicleTypeId, bool isPreventEdit)
        {
            Fleet = fleet;
            FleetVehicleTypeId = fleetVehicleTypeId;
            IsPreventEdit = isPreventEdit;
        }

        public Fleet Fleet { get; private set; }
        public int? FleetVehicleTypeId { get; private set; }
        public bool IsPreventEdit { get; private set; }
    }
}
