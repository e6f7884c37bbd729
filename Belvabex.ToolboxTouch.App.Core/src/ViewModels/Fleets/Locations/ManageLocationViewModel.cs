using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.Providers.Contracts;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets.Locations
{
    /// <summary>
    /// The actions for one depot of the fleet list: its address and distance, copying the
    /// address, opening it in the map app, and adding or removing the depot as a favourite.
    /// </summary>
    public class ManageLocationViewModel : ManageFleetViewModel, IMvxViewModel<ManageLocationArgs>
    {
        private readonly IClipboardProvider clipboardProvider;
        private readonly IMapProvider mapProvider;
        private readonly IAnalyticsService analyticsService;

        public ManageLocationViewModel(IMvxNavigationService navigationService,
            IUserFavouriteService userFavouriteService,
            IAccountService accountService,
            IResourceLoader resourceLoader,
            IMvxMessenger messenger,
            IFleetService fleetService,
            IClipboardProvider clipboardProvider,
            IMapProvider mapProvider,
            IAnalyticsService analyticsService)
            : base(navigationService, userFavouriteService, accountService, resourceLoader, messenger, fleetService)
        {
            this.clipboardProvider = clipboardProvider;
            this.mapProvider = mapProvider;
            this.analyticsService = analyticsService;

            CopyAddressCommand = new MvxAsyncCommand(CopyAddress);
            OpenInMapsCommand = new MvxAsyncCommand(OpenInMaps);
        }

        public IMvxAsyncCommand CopyAddressCommand { get; private set; }
        public IMvxAsyncCommand OpenInMapsCommand { get; private set; }

        public LocationItemViewModel LocationItemViewModel { get; private set; }

        public string LocationDispalyName => LocationItemViewModel?.Depot.GetDisplayName();

        public bool ShouldShowCopyAddressOption => !string.IsNullOrWhiteSpace(LocationItemViewModel?.FullAddress);

        public bool ShouldShowOpenInMapsOption => LocationItemViewModel?.HasCoordinates == true;

        /// <summary>
        /// An account manager's fleets are among the favourites without a favourite row, their
        /// depots are not, so every user can favourite a depot.
        /// </summary>
        public override bool CanFavouriteItem => true;

        public void Prepare(ManageLocationArgs parameter)
        {
            Prepare((ManageFleetArgs)parameter);

            LocationItemViewModel = parameter.LocationItemViewModel;
        }

        /// <summary>
        /// A location is favourited as a depot, not as its fleet.
        /// </summary>
        protected override async Task AddUserFavourite()
        {
            UserFavourite = await userFavouriteService.SetDepotAsUserFavourite(accountService.CurrentUser, LocationItemViewModel.Depot.Id);
        }

        private async Task CopyAddress()
        {
            await clipboardProvider.SetClipboardText(LocationItemViewModel.FullAddress);
            navigationService.Close(this);
        }

        private async Task OpenInMaps()
        {
            try
            {
                await mapProvider.OpenMap(LocationItemViewModel.Depot.Latitude.Value, LocationItemViewModel.Depot.Longitude.Value);
            }
            catch (System.Exception exception)
            {
                // No map app (or no platform support) leaves the panel open.
                analyticsService.TrackError(exception);
                return;
            }

            navigationService.Close(this);
        }
    }
}
