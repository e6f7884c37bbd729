/*
 * Builds fleet item view models in one of two ways: from fleet models together with user
 * favourites, or from composite models.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.Factory.Fleets
{
    public interface IFleetItemFactory
    {
        IEnumerable<FleetItemViewModel> BuildFleetItems(IEnumerable<FleetModel> fleetModels, IEnumerable<UserFavourite> userFavourites);

        IEnumerable<FleetItemViewModel> BuildFleetItems(IEnumerable<CompositeModel> compositeModels);
    }
}
