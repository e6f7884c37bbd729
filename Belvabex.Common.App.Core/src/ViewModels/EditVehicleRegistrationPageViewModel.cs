/*
 * Loads an existing vehicle into the shared registration page so it can be edited.
 * InitializeFromNavigationArgs takes the vehicle id and runs one sequence of awaited steps. It
 * fetches the vehicle and builds display strings, then loads the depot and the fleet's units and
 * depot list. Base-class helpers then fill in the layout, maintenance policy, tire sizes and maker
 * and model selections. Later steps read state that earlier ones set, such as Vehicle, Depots and
 * Models, so the order of the awaits matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels.NavigationArgs;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using UnitsNet;

namespace Belvabex.Common.App.Core.ViewModels
{
    public class EditVehicleRegistrationPageViewModel : BaseVehicleRegistrationPageViewModel
    {
        public EditVehicleRegistrationPageViewModel(IResourceLoader resourceLoader,
            IVehicleService vehicleService,
            IFleetService fleetService,
            IMasterService masterService,
            IMvxMessenger messenger,
            IAccountService accountService,
            IUntrackedInspectionService untrackedInspectionService,
            IMvxNavigationService navigationService,
            IPressureFormatService pressureFormatService,
            ITreadDepthFormatService treadDepthFormatService,
            IAnalyticsService analyticsService,
            ISelectableObjectFactory selectableObjectFactory,
            IDialogManager dialogManager,
            IPlatformService platformService,
            IUnknownTireService unknownTireService,
            IRoleFeaturePermissionService roleFeaturePermissionService) : base(resourceLoader,
            vehicleService, fleetService, masterService,
            messenger, accountService, untrackedInspectionService, navigationService, pressureFormatService,
            treadDepthFormatService, analyticsService, selectableObjectFactory,
            dialogManager, platformService, unknownTireService, roleFeaturePermissionService)
        {
        }

        /// <summary>
        /// Always true here, which puts the shared base page into edit mode.
        /// </summary>
        public override bool IsEditVehicle => true;

        protected override string GeneralPageTitle => ResourceLoader.GetString("General");

        protected override async Task InitializeFromNavigationArgs(RegisterVehicleArgs args)
        {
            await InitializeForEditVehicle(args.VehicleId);
        }

        private async Task InitializeForEditVehicle(int vehicleId)
        {
            // Vehicle is set first because every later step reads from it.
            this.Vehicle = await VehicleService.GetVehicleAsync(vehicleId);
            this.ExistingVehicle = await VehicleService.GetVehicleAsync(this.Vehicle.Id);
            this.FormattedVehicleId = this.Vehicle.Number;
            // Formats with two decimals in the user's language culture, so 1.5 shows as "1.50" or
            // "1,50" depending on that culture. A missing value stays null.
            this.Vehicle.StrMaxPressureMismatch = this.Vehicle.MaxPressureMismatch.HasValue
                ? this.Vehicle.MaxPressureMismatch.GetValueOrDefault().ToString("N2",
                    new System.Globalization.CultureInfo(AccountService.CurrentUser.LanguageCode))
                : null;

            var depot = await FleetService.GetDepotAsync(this.Vehicle.DepotId);

            IsDepotSelectable = true;

            // Units come from the depot's fleet, not from the vehicle, so the depot must be loaded
            // before this.
            await SetFleetCountryPressureUnit(depot.FleetId);
            await SetFleetCountryTreadDepthUnit(depot.FleetId);

            Depots = await FleetService.GetDepotsAsync(depot.FleetId);
            // If the fleet's depot list lacks the vehicle's current depot, it is appended so the
            // list always contains it before it is selected.
            if (!Depots.Any(d => d.Id == this.Vehicle.DepotId))
            {
                var depotList = Depots.ToList();
                depotList.Add(depot);
                Depots = depotList;
            }

            await SetSelectedDepot(depot.Id);
            await SetExistingVehicleLayout(this.Vehicle);
            await SetExistingMaintenancePolicy(this.Vehicle, false);
            AssignExistingTireSizes();

            // Uses the default ToString of HP; a missing value gives null.
            VehicleHP = this.Vehicle.HP.HasValue ? this.Vehicle.HP.GetValueOrDefault().ToString() : null;

            // A TrackByHours of null or false leaves the visibility flag as it was.
            if (this.Vehicle.TrackByHours != null && this.Vehicle.TrackByHours.Value)
            {
                IsUserTrackByHourVisible = true;
            }

            if (this.Vehicle.MakerId != null)
            {
                // Models are loaded only when a maker is set, so the model selection below has a
                // list to match against.
                this.Models = await VehicleService.GetModelByMakerIdAsync(this.Vehicle.MakerId);
            }

            makerId = this.Vehicle.MakerId;
            modelId = this.Vehicle.VehicleModelId;

            SelectMakerValueByMakerId(Vehicle.MakerId);
            SelectModelValueByModelId(Vehicle.VehicleModelId);

            // Only on iOS is the layout redrawn for the selected vehicle type's layout, with the
            // button backgrounds reset from an empty list.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
            {
                await this.VehicleLayoutViewModel.RedrawLayoutAsync(this.VehicleTypeNewSelectedObj.VehicleLayoutId, false);
                this.VehicleLayoutViewModel.UpdateButtonsBackground(new List<KeyValuePair<string, string>>());
            }
        }
    }
}
