/*
 * Prepares a new vehicle for the registration page, taking one of three paths depending on the
 * registration type in the navigation args. Each path sets the fleet's pressure and tread-depth
 * units, loads its depots and builds its vehicle types. The vehicle is then created with an id
 * from the vehicle service, mileage tracking on and spare tracking taken from Fleet. The copy path
 * also takes limits, layout, tire sizes and maintenance policy from an existing vehicle, and a
 * fleet with no depots gets a message and navigates back instead.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels.NavigationArgs;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.Common.App.Core.ViewModels
{
    public class AddVehicleRegistrationPageViewModel : BaseVehicleRegistrationPageViewModel
    {
        public AddVehicleRegistrationPageViewModel(
                IResourceLoader resourceLoader,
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
                IRoleFeaturePermissionService roleFeaturePermissionService) :
            base(resourceLoader,
                 vehicleService,
                 fleetService,
                 masterService,
                 messenger,
                 accountService,
                 untrackedInspectionService,
                 navigationService,
                 pressureFormatService,
                 treadDepthFormatService,
                 analyticsService,
                 selectableObjectFactory,
                 dialogManager,
                 platformService,
                 unknownTireService,
                 roleFeaturePermissionService)
        {
        }

        /// <summary>
        /// Registration types other than these three do nothing here, so no vehicle is created.
        /// </summary>
        protected override async Task InitializeFromNavigationArgs(RegisterVehicleArgs args)
        {
            if (args.RegistrationType == RegistrationType.ForDepot)
            {
                await InitializeNewVehicleForDepot(args.DepotId);
            }
            else if (args.RegistrationType == RegistrationType.Copy)
            {
                await InitializeNewVehicleFromCopy(args.VehicleId);
            }
            else if (args.RegistrationType == RegistrationType.AddNewForFleet)
            {
                await InitializeNewVehicleForFleet(args.FleetId);
            }
        }

        private async Task InitializeNewVehicleForDepot(int depotId)
        {
            await InitializeForDepot(depotId);

            IsFleetPolicyRequired = true;
        }

        private async Task InitializeNewVehicleForFleet(int fleetId)
        {
            // The units are set from the fleet id alone, before any depot or vehicle exists.
            await SetFleetCountryPressureUnit(fleetId);
            await SetFleetCountryTreadDepthUnit(fleetId);

            Depots = await FleetService.GetDepotsAsync(fleetId);
            await BuildFleetVehicleTypes(fleetId);
            // Fleet must be loaded here because its AllowSpareTracking is read below when the
            // vehicle is built.
            Fleet = await FleetService.GetFleetByIdAsync(fleetId);

            // A null or empty depot list skips vehicle creation entirely, leaving Vehicle unset
            // and going back.
            if (Depots != null && Depots.Any())
            {
                IsDepotSelectable = true;

                int vehicleId = (await VehicleService.GetNextNewVehicleIdAsync());
                Vehicle = new Vehicle(vehicleId);

                // Default it to distance
                Vehicle.TrackByMileage = true;
                // The null-conditional gives a null string when the vehicle has no HP value yet.
                VehicleHP = Vehicle.HP?.ToString();
                Vehicle.AllowSpareTracking = Fleet.AllowSpareTracking;

                IsFleetPolicyRequired = true;
                // isCopy is false because this vehicle is not copied from another, unlike the copy
                // path.
                await LoadVehicleStandards(Vehicle, isCopy: false);
            }
            else
            {
                await GoBackIfDepotsEmpty();
            }
        }

        private async Task InitializeNewVehicleFromCopy(int vehicleId)
        {
            var vehicleToCopy = await VehicleService.GetVehicleAsync(vehicleId);
            // The source vehicle must have a depot; a null DepotId makes Value throw
            // InvalidOperationException. The copy is placed in that same depot.
            await InitializeForDepot(vehicleToCopy.DepotId.Value);

            // Only these thresholds are copied onto the fresh vehicle; it keeps the new id created
            // in InitializeForDepot.
            Vehicle.FleetVehicleSizeGroupId = vehicleToCopy.FleetVehicleSizeGroupId;
            Vehicle.WarningLimit = vehicleToCopy.WarningLimit;
            Vehicle.CriticalLimit = vehicleToCopy.CriticalLimit;
            Vehicle.PressureDiffAcrossAxle = vehicleToCopy.PressureDiffAcrossAxle;
            Vehicle.NoOfDaysVehicleNotSeen = vehicleToCopy.NoOfDaysVehicleNotSeen;
            Vehicle.MaxPressureMismatch = vehicleToCopy.MaxPressureMismatch;

            // Layout is applied first, then tire sizes, then the maintenance policy with asCopy
            // set to true.
            await SetExistingVehicleLayout(vehicleToCopy);
            AssignExistingTireSizes();

            await SetExistingMaintenancePolicy(vehicleToCopy, asCopy: true);
        }

        /// <summary>
        /// Shared by the depot and copy paths: the depot is fetched first because its FleetId
        /// drives the depot list, the units and the vehicle types.
        /// </summary>
        protected async Task InitializeForDepot(int depotId)
        {
            var depot = await FleetService.GetDepotAsync(depotId);

            IsDepotSelectable = true;
            Depots = await FleetService.GetDepotsAsync(depot.FleetId);

            await SetFleetCountryPressureUnit(depot.FleetId);
            await SetFleetCountryTreadDepthUnit(depot.FleetId);
            // SelectedDepot is read on the next line, so it must be set before the vehicle types
            // are built.
            await SetSelectedDepot(depot.Id);

            await BuildFleetVehicleTypes(SelectedDepot.FleetId);

            int vehicleId = await VehicleService.GetNextNewVehicleIdAsync();
            // Fleet is read here but not assigned in this method, so it must already be set by
            // this point.
            Vehicle = new Vehicle(vehicleId)
            {
                DepotId = depot.Id,
                TrackByMileage = true,
                AllowSpareTracking = Fleet.AllowSpareTracking
            };

            VehicleHP = Vehicle.HP?.ToString();
        }

        private async Task GoBackIfDepotsEmpty()
        {
            // Loading is cleared before the message, and IsAnotherDialogShowing stays true only
            // while the dialog is awaited.
            IsLoading = false;
            IsAnotherDialogShowing = true;

            var options = new System.Collections.Generic.Dictionary<DialogResponse, string> { { DialogResponse.Ok, ResourceLoader.GetString("Close") } };
            await DialogManager.ShowMessageAsync(ResourceLoader.GetString("DepotNotAvailableTextBlock"), string.Empty, DialogButton.Ok, options);

            IsAnotherDialogShowing = false;

            // Navigation back happens only after the user closes the message.
            GoBack();
        }
    }
}
