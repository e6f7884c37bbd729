/*
 * Bundles the eight services used by the fleet vehicle save flow so they travel as one constructor
 * argument; FleetVehicleDetailsSaveLogic copies each into its own field. Every property has a
 * private setter and is assigned only in the constructor.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Navigation;

namespace Belvabex.Common.App.Core.ViewModels
{
    public class FleetVehicleServicesContainer
    {
        /// <summary>
        /// The parameter order differs from the property order, with the dialog manager before the
        /// resource loader, but each argument is assigned to its matching property by name.
        /// </summary>
        public FleetVehicleServicesContainer(IFleetService fleetService, IDialogManager dialogManager, IResourceLoader resourceLoader,
            IAnalyticsService analyticsService, IAccountService accountService, IVehicleService vehicleService, IPlatformService platformService,
            IMvxNavigationService navigationService)
        {
            FleetService = fleetService;
            ResourceLoader = resourceLoader;
            DialogManager = dialogManager;
            AnalyticsService = analyticsService;
            AccountService = accountService;
            VehicleService = vehicleService;
            PlatformService = platformService;
            NavigationService = navigationService;
        }

        public IFleetService FleetService { get; private set; }
        public IResourceLoader ResourceLoader { get; private set; }
        public IDialogManager DialogManager { get; private set; }
        public IAnalyticsService AnalyticsService { get; private set; }
        public IAccountService AccountService { get; private set; }
        public IVehicleService VehicleService { get; private set; }
        public IPlatformService PlatformService { get; private set; }
        public IMvxNavigationService NavigationService { get; private set; }
    }
}
