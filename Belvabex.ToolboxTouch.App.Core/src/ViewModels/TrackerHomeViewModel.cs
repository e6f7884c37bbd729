/*
 * Runs the tracker hub screen. It shows tiles whose visibility comes from the current user's role
 * features, plus commands that open the tire database, the inspection depot list or tire
 * registration for the current fleet. Initialize(fleetId) runs first. It announces the page, loads
 * tile visibility, stores the id in the static FleetId, and downloads tracked-tire data if that
 * fleet has never been downloaded. While the view is shown, a static messenger subscription
 * listens for the refresh page action and runs the fleet sync.
 */
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.Services;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class TrackerHomeViewModel : BaseViewModel
    {
        private readonly ITrackedTireService _trackedTireService;
        private readonly IAccountService _accountService;
        private readonly IMvxNavigationService navigationService;
        private readonly IMvxMessenger _messenger;
        private readonly ITrackerService trackerService;
        /// <summary>
        /// This token is static, so all instances share one subscription, and null means nobody is
        /// subscribed. The null checks in ViewAppeared, ViewDisappeared and DoGoBack keep it to at
        /// most one subscription.
        /// </summary>
        protected static MvxSubscriptionToken _token;

        /// <summary>
        /// This property is static, so the value from the latest Initialize call is used by every
        /// instance's commands.
        /// </summary>
        protected static int FleetId { get; set; }

        public TrackerHomeViewModel(
            IMvxMessenger messenger,
            IResourceLoader resourceLoader,
            ITrackedTireService trackedTireService,
            IAccountService accountService,
            IMvxNavigationService navigationService,
            ITrackerService trackerService)
        {
            _messenger = messenger;
            ResourceLoader = resourceLoader;
            _trackedTireService = trackedTireService;
            _accountService = accountService;
            this.navigationService = navigationService;
            this.trackerService = trackerService;

            // Go-back is synchronous. It only drops the subscription and hides the tiles. It does
            // not close the view.
            GoBackCommand = new TrackerTrackedMvxCommand(DoGoBack);
            TireDatabaseCommand = new TrackerTrackedMvxAsyncCommand(DoTireDatabaseCommand);
            InspectCommand = new TrackerTrackedMvxAsyncCommand(DoInspectCommand);
            RegisterTireCommand = new TrackerTrackedMvxAsyncCommand(DoRegisterTireCommand);
            SyncCommand = new TrackerTrackedMvxAsyncCommand(SyncAndDownloadFleet);
        }

        public IMvxAsyncCommand RegisterTireCommand { get; set; }

        public bool IsTireDatabaseVisible
        {
            get { return isTireDatabaseVisible; }
            private set { SetProperty(ref isTireDatabaseVisible, value); }
        }

        public bool IsInspectionVisible
        {
            get { return isInspectionVisible; }
            private set { SetProperty(ref isInspectionVisible, value); }
        }

        public bool IsRegisterTireVisible
        {
            get { return isRegisterTireVisible; }
            private set { SetProperty(ref isRegisterTireVisible, value); }
        }

        /// <summary>
        /// Unlike the other tile flags, its setter is public, and nothing in this class sets it.
        /// </summary>
        public bool IsFleetRefreshVisible
        {
            get { return isFleetRefreshVisible; }
            set { SetProperty(ref isFleetRefreshVisible, value); }
        }

        public IMvxAsyncCommand InspectCommand { get; set; }

        public IMvxAsyncCommand TireDatabaseCommand { get; set; }

        public IMvxCommand GoBackCommand { get; set; }

        public IMvxAsyncCommand SyncCommand { get; set; }

        private bool isTireDatabaseVisible;
        private bool isInspectionVisible;
        private bool isRegisterTireVisible;
        private bool isFleetRefreshVisible;

        public string RegisterTiresButtonText => ResourceLoader.GetString("RegisterNewTireAppBarButton");

        public string InspectButtonText => ResourceLoader.GetString("InspectAndTrack");

        public string TireInventoryButtonText => ResourceLoader.GetString("TireInventory");

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            if (_token == null)
            {
                // Messages arrive on the main thread, so OnSelectedMessage can update bound
                // properties.
                _token = _messenger.SubscribeOnMainThread<PageActionMessage>(OnSelectedMessage);
            }
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            if (_token != null)
            {
                _messenger.Unsubscribe<PageActionMessage>(_token);
                // The token is unsubscribed, disposed and then nulled, so the next ViewAppeared
                // subscribes afresh.
                _token.Dispose();
                _token = null;
            }
        }

        /// <summary>
        /// This is async void because messenger callbacks return void. The header match is exact
        /// and case-sensitive.
        /// </summary>
        protected async void OnSelectedMessage(PageActionMessage obj)
        {
            if (obj.Header == "TRACKEDTIREGROUPREFRESH")
            {
                await SyncAndDownloadFleet();
            }
        }

        public async Task Initialize(int fleetId)
        {
            // Publishes this page's header to PageDetailMessage subscribers before any loading
            // starts.
            _messenger.Publish(new PageDetailMessage(this, "TRACKEDTIREGROUP", string.Empty));
            // Loads tile visibility before FleetId is assigned. The visibility step does not read
            // FleetId.
            await LoadTileVisibility();
            FleetId = fleetId;

            // A FleetId of -1 skips the download check. Any other value, including 0, runs it.
            if (FleetId != -1)
            {
                await InitiateTrackerRefresh();
            }

            // IsLoading is cleared on both paths, including when the id is -1.
            IsLoading = false;
        }

        private async Task SyncAndDownloadFleet()
        {
            await trackerService.SyncAndDownloadFleet(this, FleetId);
        }

        private async Task InitiateTrackerRefresh()
        {
            // Only checks whether a last-download date exists. A fleet downloaded once, however
            // long ago, is not refreshed here.
            bool trackedTireResults = (await _trackedTireService.GetLastDownloadDateTimeByUsingFleetId(FleetId)).HasValue;
            if (!trackedTireResults)
            {
                IsLoading = true;
                await _trackedTireService.RefreshTrackedTireModelAsync(FleetId);
                IsLoading = false;
            }
        }

        private async Task DoTireDatabaseCommand()
        {
            await navigationService.Navigate<TrackedTireDatabaseViewModel, TrackedTireDatabaseNavigationParameter>(new TrackedTireDatabaseNavigationParameter(FleetId));
        }

        private async Task DoInspectCommand()
        {
            // Inspection opens the tracker depot list. Its Prepare stores this FleetId as fleetId.
            await navigationService.Navigate<TrackerLocationsViewModel, LocationsArgs>(new LocationsArgs(FleetId));
        }

        private async Task DoRegisterTireCommand()
        {
            await navigationService.Navigate<RegisterTrackedTireViewModel, RegisterTrackedTireArgs>(new RegisterTrackedTireArgs(FleetId, null, null, false));
        }

        private async Task LoadTileVisibility()
        {
            // Without a RoleId, the tiles keep their current values, which are false on a new
            // instance.
            if (_accountService.CurrentUser.RoleId.HasValue)
            {
                var results = await _accountService.GetUserRoleFeatureByRoleIdAsync(_accountService.CurrentUser.RoleId.Value);
                // Keys are compared case-insensitively by lowercasing both sides. The register and
                // database tiles share the TireDB view feature.
                IsRegisterTireVisible = IsTireDatabaseVisible = results.FirstOrDefault(a => a.Key.ToLower() == "FleetTracker.TireDB.TireDB.View".ToLower()).IsAllowed;
                IsInspectionVisible = results.FirstOrDefault(a => a.Key.ToLower() == "FleetTracker.TireDB.FitAndRem.View".ToLower()).IsAllowed;
            }
        }

        private void DoGoBack()
        {
            // Drops the shared subscription and hides all tiles, so the hub stays empty until
            // Initialize loads visibility again.
            if (_token != null)
            {
                _messenger.Unsubscribe<PageActionMessage>(_token);
                _token = null;
            }

            IsRegisterTireVisible = false;
            IsTireDatabaseVisible = false;
            IsInspectionVisible = false;
        }
    }
}
