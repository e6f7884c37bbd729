/*
 * Builds fleet list item view models, either from separate fleet models and favourites or from
 * flat composite rows that combine fleet columns with optional depot and favourite columns. Both
 * BuildFleetItems overloads read the current user once and return lazy Select sequences, so view
 * models are created again each time the result is enumerated. BuildObject splits a composite row
 * into a FleetModel, plus a DepotModel when DepotId is set and a UserFavourite when
 * UserFavouriteId is set. A row with a depot becomes a LocationItemViewModel, and any other row
 * becomes a FleetItemViewModel.
 */
using Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using FleetItemViewModels = Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets;
using LocationsItemViewModels = Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets.Locations;
using CompositeModels = Belvabex.ToolboxTouch.Domain.CompositeModel;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Enums;

using System.Collections.Generic;
using System.Linq;

using MvvmCross.Navigation;

namespace Belvabex.ToolboxTouch.App.Core.Factory.Fleets
{
    public class FleetItemFactory : IFleetItemFactory
    {
        private readonly IAccountService accountService;
        private readonly IMvxNavigationService navigationService;
        private readonly IResourceLoader resourceLoader;

        public FleetItemFactory(IAccountService accountService, IMvxNavigationService navigationService, IResourceLoader resourceLoader)
        {
            this.accountService = accountService;
            this.navigationService = navigationService;
            this.resourceLoader = resourceLoader;
        }

        public IEnumerable<FleetItemViewModel> BuildFleetItems(IEnumerable<FleetModel> fleetModels, IEnumerable<UserFavourite> userFavourites)
        {
            // The user is read when BuildFleetItems is called, not at enumeration, so all items
            // share the user present at that moment.
            User currentUser = this.accountService.CurrentUser;

            return fleetModels.Select(fleet =>
            {
                // A favourite matches when its Value equals the fleet Id and its Component is the
                // TyreGaugeFleet code as a decimal string (ToString("D")). The first match wins,
                // and no match passes null.
                UserFavourite userFavourite = userFavourites.FirstOrDefault(favourite =>
                                favourite.Value == fleet.Id && favourite.Component == CodeNamespaceValues
                                .TyreGaugeFleet.ToString("D"));

                return new FleetItemViewModel(this.navigationService, currentUser, fleet, userFavourite, resourceLoader);
            });
        }

        public IEnumerable<FleetItemViewModel> BuildFleetItems(IEnumerable<CompositeModels> compositeModels)
        {
            User currentUser = this.accountService.CurrentUser;

            return compositeModels.Select(model => this.BuildFleetItemViewModel(currentUser, model));
        }

        private FleetItemViewModel BuildFleetItemViewModel(User currentUser, CompositeModels model)
        {
            BuiltFleetObject builtModel = this.BuildObject(model);

            // A depot marks a location row, and LocationItemViewModel receives the depot as well
            // as its parent fleet.
            if(builtModel.DepotModel != null)
            {
                return new LocationsItemViewModels.LocationItemViewModel(navigationService,
                currentUser, builtModel.DepotModel, builtModel.FleetModel, builtModel.UserFavourite, this.resourceLoader);
            }
            
            return new FleetItemViewModel(this.navigationService, currentUser, builtModel.FleetModel, builtModel.UserFavourite, this.resourceLoader);
        }

        /// <summary>
        /// Carries the three models split out of one composite row; DepotModel and UserFavourite
        /// stay null when the row has none.
        /// </summary>
        private class BuiltFleetObject
        {
            public FleetModel FleetModel { get; set; }
            public DepotModel DepotModel { get; set; }
            public UserFavourite UserFavourite { get; set; }
        }

        private BuiltFleetObject BuildObject(CompositeModels model)
        {
            // FleetModel is always filled, and the composite's fleet alias and fleet SAP account
            // map to AliasName and SAPAccount.
            var builtFleetObject = new BuiltFleetObject
            {
                FleetModel = new FleetModel
                { 
                    Id = model.Id,
                    Name = model.Name,
                    AliasName = model.FleetAliasName,
                    IsContractedFleet = model.IsContractedFleet,
                    ParentCompanyName = model.ParentCompanyName,
                    CompanyId = model.CompanyId,
                    SAPAccount = model.FleetSAPAccount
                }
            };

            if(model.DepotId != null)
            {
                // FleetId.Value requires a row with a DepotId to also carry a FleetId, or Value
                // throws InvalidOperationException.
                builtFleetObject.DepotModel = new DepotModel
                {
                    Id = model.DepotId.Value,
                    FleetId = model.FleetId.Value,
                    SAPAccount = model.SAPAccount,
                    Name = model.DepotName,
                    AliasName = model.DepotAliasName,
                    AddressLine1 = model.AddressLine1,
                    PlaceName = model.PlaceName,
                    RegionName = model.RegionName,
                    PostalCode = model.PostalCode,
                    Longitude = model.Longitude,
                    Latitude = model.Latitude
                };
            }
            
            // Favourite fields are copied as they are; only the Id is unwrapped from its nullable
            // form.
            if(model.UserFavouriteId != null)
            {
                builtFleetObject.UserFavourite = new UserFavourite
                {
                    Id = model.UserFavouriteId.Value,
                    CodeNamespaceCode = model.CodeNamespaceCode,
                    Component = model.Component,
                    IsDeleted = model.IsDeleted,
                    IsUpdated = model.IsUpdated,
                    UserId = model.UserId,
                    Value = model.Value
                };
            }
                
            return builtFleetObject;
        }
    }
}
