/*
 * Backs a page that lists the depots of one fleet. Prepare stores the navigation arguments, and
 * Initialize reads them to set the inspection mode, load the depots and, except for scrapped
 * inspections, the fleet's vehicles; it then raises onLoaded and may open the user's default depot
 * straight away. Depots holds the full loaded list, and DepotsColl holds the subset matching
 * DepotsSearchText, rebuilt by FilterDepots after each reload and each search text change.
 * Choosing a depot or a searched vehicle opens the untracked inspection vehicles page, or, for
 * scrapped inspections on iOS, the unsent scrapped inspection page. A fleet refresh message,
 * received through one static subscription shared by all instances, reloads the depots.
 */
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class DepotsPageViewModel : BaseViewModel, IMvxViewModel<DepotNavigationArgs>
    {
        /// <summary>
        /// Static, so every instance shares one subscription; each new instance removes the
        /// previous subscription and takes it over, so only the most recently constructed instance
        /// reloads on a fleet refresh.
        /// </summary>
        protected static MvxSubscriptionToken fleetRefreshToken;
        private readonly IMvxNavigationService navigationService;
        private readonly IAccountService _accountService;
        private readonly IFleetService _fleetService;
        private readonly IVehicleService _vehicleService;
        private readonly IMvxMessenger _messenger;
        private readonly ISelectableObjectFactory selectableObjectFactory;
        /// <summary>
        /// Set by Prepare and read by Initialize and the default-depot navigation without a null
        /// check, so Prepare must run first.
        /// </summary>
        private DepotNavigationArgs depotNavigationArgs;
        private string depotsSearchText;
        private bool _isScrappedInspection;
        private bool _isVehicleInspection;
        private List<string> _filterVehicleList;
        private IReadOnlyCollection<Depot> _depots;
        private int _selectedFleetId;
        /// <summary>
        /// Holds the same value as SelectedFleetId once Initialize finds a fleet id; depot loading
        /// reads this field, while vehicle navigation and reloads read SelectedFleetId.
        /// </summary>
        private int _fleetId;

        /// <summary>
        /// Raised with a null sender and null args once depots and vehicles have loaded; it is not
        /// raised when Initialize stops early for a missing fleet id.
        /// </summary>
        public event EventHandler onLoaded;
        public string LocationTitle => this["FleetProfileLocations"];
        public string SearchLocationsPlaceholder => this["Search"];

        public MvxAsyncCommand<Depot> DepotsNavigationCommand { get; private set; }
        public IMvxAsyncCommand SearchVehicleCommand { get; private set; }

        public bool IsAllowLandscapeMode { get; private set; }

        public string DepotsSearchText
        {
            get { return depotsSearchText; }
            // FilterDepots runs on every assignment, even when the value is unchanged, and does
            // nothing until Depots has been loaded.
            set
            {
                SetProperty(ref depotsSearchText, value);
                FilterDepots();
            }
        }

        /// <summary>
        /// Shows "NoLocations" when nothing is loaded, and "NoLocationsFound" when depots exist but
        /// the search may have excluded them all.
        /// </summary>
        public string EmptyDepotsText => Depots == null || !Depots.Any() ? this["NoLocations"] : this["NoLocationsFound"];

        /// <summary>
        /// Reflects the full loaded list, not the filtered DepotsColl, so it stays true when a
        /// search matches nothing.
        /// </summary>
        public bool HasDepots => Depots != null && Depots.Count > 0;

        public bool IsScrappedInspection
        {
            get => _isScrappedInspection;
            set
            {
                SetProperty(ref _isScrappedInspection, value);
            }
        }
        public IReadOnlyCollection<Vehicle> Vehicles { get; set; }
        public bool IsVehicleInspection
        {
            get => _isVehicleInspection;
            set
            {
                SetProperty(ref _isVehicleInspection, value);
            }
        }

        public List<string> FilterVehicleList
        {
            get => _filterVehicleList;
            set
            {
                SetProperty(ref _filterVehicleList, value);
            }
        }

        public IReadOnlyCollection<Depot> Depots
        {
            get => _depots;
            set
            {
                SetProperty(ref _depots, value);
            }
        }

        /// <summary>
        /// Created here so FilterDepots can Clear and AddRange it without a null check; it is
        /// refilled in place rather than replaced.
        /// </summary>
        private MvxObservableCollection<Depot> _depotColl = new MvxObservableCollection<Depot>();

        public MvxObservableCollection<Depot> DepotsColl
        {
            get => _depotColl;
            set
            {
                SetProperty(ref _depotColl, value);
            }
        }

        public int SelectedFleetId
        {
            get => _selectedFleetId;
            set
            {
                SetProperty(ref _selectedFleetId, value);
            }
        }

        public event EventHandler onScreenRotated;
        /// <summary>
        /// Raises onScreenRotated with a null sender and null args.
        /// </summary>
        public void InvokeRotateEvent()
        {
            onScreenRotated?.Invoke(null, null);
        }

        public DepotsPageViewModel(IMvxMessenger messenger,
             IAccountService accountService,
             IResourceLoader resourceLoader,
             IFleetService fleetService,
             IVehicleService vehicleService,
             IMvxNavigationService navigationService,
             ISelectableObjectFactory selectableObjectFactory)
        {
            _messenger = messenger;
            _accountService = accountService;
            ResourceLoader = resourceLoader;
            _fleetService = fleetService;
            _vehicleService = vehicleService;
            this.navigationService = navigationService;
            this.selectableObjectFactory = selectableObjectFactory;

            DepotsNavigationCommand = new MvxAsyncCommand<Depot>(NavigateToItem);
            SearchVehicleCommand = new MvxAsyncCommand(DoSearchVehicleCommand);

            // Runs from the constructor only, replacing any subscription an earlier instance left
            // in the static token.
            SubscribeToMessengers();
            FilterVehicleList = new List<string>();
        }
        private void SubscribeToMessengers()
        {
            // Unsubscribing first leaves fleetRefreshToken null, so the check below always passes
            // and this instance ends up owning the subscription.
            UnsubscribeFleetRefresh();
            if (fleetRefreshToken == null)
            {
                fleetRefreshToken = _messenger.Subscribe<FleetRefreshedMessage>(async (message) => await OnFleetRefreshed(message));
            }
        }
        public void UnsubscribeFleetRefresh()
        {
            if (fleetRefreshToken != null)
            {
                _messenger.Unsubscribe<FleetRefreshedMessage>(fleetRefreshToken);
                fleetRefreshToken = null;
            }
        }

        private async Task OnFleetRefreshed(FleetRefreshedMessage obj)
        {
            // Ignores the message content and reloads the depots for the current _fleetId.
            await ReloadDepots();
        }

        public void Prepare(DepotNavigationArgs parameter)
        {
            depotNavigationArgs = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Records this page, and below the fleet, as the last selection in NavigationHelper.
            NavigationHelper.LastSelectedView = "DEPOT";
            IsAllowLandscapeMode = depotNavigationArgs.IsAllowLandscapeMode;
            IsVehicleInspection = (depotNavigationArgs.Module == Module.VehicleTrackerInspection);
            IsScrappedInspection = (depotNavigationArgs.Module == Module.ScrappedInspection);

            // Without a fleet id the method stops here: no depots or vehicles load, onLoaded is
            // not raised and no default depot is opened.
            if (depotNavigationArgs.FleetId.HasValue)
            {
                NavigationHelper.LastSelectedFleetId = depotNavigationArgs.FleetId.Value;
                _fleetId = depotNavigationArgs.FleetId.Value;
                SelectedFleetId=depotNavigationArgs.FleetId.Value;
            }
            else return;

            await ReloadDepots();

            // Scrapped inspections skip the vehicle load, so Vehicles stays null in that mode.
            if (!IsScrappedInspection)
            {
                await BindVehiclesSearchBox(_fleetId);
            }
            onLoaded?.Invoke(null, null);

            // Runs after onLoaded, so the depot list is in place before any automatic navigation
            // away from it.
            await NavigateToDefaultDepotOnInitialLoad();
        }



        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            // The subscription is only created in the constructor, so after this call later fleet
            // refreshes no longer reload this instance, even if its view appears again.
            UnsubscribeFleetRefresh();
        }

        private async Task NavigateToDefaultDepotOnInitialLoad()
        {
            int? DefaultLocationId = await _accountService.RetrieveDefaultLocationIdForUser();

            // The default depot opens only when the user has one and the page was not reached from
            // the same module.
            if (DefaultLocationId != null && !depotNavigationArgs.IsNavigateFromSameModule)
            {
                Depot defaultDepot = await _fleetService.GetDepotAsync(DefaultLocationId);

                // A default depot from another fleet is ignored; for example, a default depot in
                // fleet 7 while fleet 3 is shown leaves the list on screen.
                if (defaultDepot.FleetId == depotNavigationArgs.FleetId)
                {
                    await NavigateToItem(defaultDepot);
                }
            }
        }
        private async Task ReloadDepots()
        {
            var depots = await _fleetService.GetDepotsAsync(_fleetId);

            // A null or empty result keeps the previously loaded Depots and DepotsColl rather than
            // clearing them.
            if (depots != null && depots.Count != 0)
            {
                Depots = depots;
                // The Depots setter does not refilter, so the current search text is applied here
                // to the new list.
                FilterDepots();
            }
        }
        private async Task BindVehiclesSearchBox(int fleetId)
        {
            // IsLoading is set for the duration of the fetch, and Vehicles is then replaced with
            // whatever the service returns.
            IsLoading = true;
            var vahicles = await _vehicleService.GetVehiclesByFleet(fleetId);
            Vehicles = vahicles;
            IsLoading = false;
        }
        /// <summary>
        /// Records the depot as the last selection before navigating. On a scrapped inspection
        /// outside iOS, it records the depot but navigates nowhere.
        /// </summary>
        private async Task NavigateToItem(Depot depot)
        {
           
            NavigationHelper.LastSelectedDepot = depot;

            // Only iOS opens the unsent scrapped inspection page for this depot; every
            // non-scrapped module opens the untracked inspection vehicles page without a vehicle
            // id.
            if (IsScrappedInspection && ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
            {
                await navigationService.Navigate<UnsentScrappedInspectionViewModel, DepotNavigationArgs>(DepotNavigationArgs.ForScrappedInspection(depot.Id));
            }
            else if (!IsScrappedInspection)
            {               
                await NavigateToUntrackedInspectionVehicles(depot.Id);
            }
        }

        private void FilterDepots()
        {

            // While Depots is null nothing happens, so search text entered before loading is
            // applied by the FilterDepots call in ReloadDepots.
            if (Depots != null)
            {

                DepotsColl.Clear();

                if (string.IsNullOrEmpty(DepotsSearchText))
                {
                    DepotsColl.AddRange(Depots);
                }
                else
                {
                    // A depot is kept if any of five fields contains the text, ignoring case; for
                    // example, "north" matches DisplayName "North Yard" or RegionName "NORTHERN",
                    // and SAPAccount 10452 matches "045" after conversion to text. A null field
                    // gives a null comparison, which counts as no match.
                    IEnumerable<Depot> filtered = Depots.Where(depot =>
                        (depot.DisplayName?.IndexOf(DepotsSearchText, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (depot.SAPAccount?.ToString().IndexOf(DepotsSearchText, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (depot.AddressLine1?.IndexOf(DepotsSearchText, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (depot.PlaceName?.IndexOf(DepotsSearchText, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (depot.RegionName?.IndexOf(DepotsSearchText, StringComparison.OrdinalIgnoreCase) >= 0));

                    DepotsColl.AddRange(filtered);
                }

                // Raised by hand because both are computed properties with no setter of their own.
                RaisePropertyChanged(() => HasDepots);
                RaisePropertyChanged(() => EmptyDepotsText);
            }
        }
        private async Task DoSearchVehicleCommand()
        {
            // Wraps each vehicle through the factory into a selectable item, with the title and
            // search hint taken from resources.
            var selectArgs = BaseSelectionArgs.Create(Vehicles.Select(v => selectableObjectFactory.Build(v)), null, ResourceLoader.GetString("Vehicles"),
                 null, ResourceLoader.GetString("SearchForAVehicle"));

            BaseSelectionResult selectVehicleResult = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(selectArgs);

            // A null result or a closed page without a selection does nothing.
            if (selectVehicleResult?.MadeSelection ?? false)
            {
                // Maps the chosen item back to its Vehicle by Id, then opens the untracked
                // inspection vehicles page for that vehicle's depot, passing the vehicle id along.
                var selectedVehicle = Vehicles.First(v => v.Id == selectVehicleResult.SelectedItem.Id);                
                await NavigateToUntrackedInspectionVehicles(selectedVehicle.DepotId.Value, selectedVehicle.Id);
            }
        }

        private async Task NavigateToUntrackedInspectionVehicles(int depotId, int? vehicleId = null)
        {
            var navigationArgs = new UntrackedInspectionVehiclesArgs(
                                                     this.SelectedFleetId, depotId, true, vehicleId);
            var result = await navigationService.Navigate<UntrackedInspectionVehiclesViewModel, UntrackedInspectionVehiclesArgs, UntrackedInspectionVehiclesResult>(navigationArgs);
            // When the page reports a new vehicle, Vehicles is reloaded so the search includes it;
            // the depots are not reloaded.
            if (result?.IsNewVehicleCreated ?? false)
            {
                await BindVehiclesSearchBox(this.SelectedFleetId);
            }
        }
    }
}
