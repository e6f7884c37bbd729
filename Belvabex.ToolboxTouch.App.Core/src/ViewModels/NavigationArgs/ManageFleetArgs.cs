/*
 * Pairs a fleet model with a user favourite for the fleet management pages. The constructor
 * requires both values, and both stay settable afterwards; ManageLocationArgs extends this type.
 */
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class ManageFleetArgs
    {
        public ManageFleetArgs(FleetModel fleetModel, UserFavourite userFavourite)
        {
            FleetModel = fleetModel;
            UserFavourite = userFavourite;
        }

        public FleetModel FleetModel { get; set; }
        public UserFavourite UserFavourite { get; set; }

    }
}
