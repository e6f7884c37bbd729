/*
 * Extends ManageFleetArgs with the location item being managed, passing the fleet model and the
 * favourite through to the base constructor unchanged.
 */
using Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets.Locations;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class ManageLocationArgs : ManageFleetArgs
    {
        public ManageLocationArgs(FleetModel fleetModel, UserFavourite userFavourite, LocationItemViewModel locationItemViewModel) 
            : base(fleetModel, userFavourite) 
        {
            LocationItemViewModel = locationItemViewModel;
        }

        public LocationItemViewModel LocationItemViewModel { get; set; }
    }
}
