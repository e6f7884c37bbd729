/*
 * Shows the depots of one fleet as a searchable list and hands a chosen depot to the overridable
 * Navigate. Prepare or SetFleetId must set fleetId before Initialize loads the fleet. Each
 * ViewAppearing reloads allDepots from fleetService, and FilterDepots rebuilds the bound Depots
 * collection from it. The first ViewAppeared of an instance opens the user's default depot, but
 * only if that depot belongs to this fleet. Selecting an item clears the search text and then
 * navigates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class LocationsViewModel : BaseViewModel, IMvxViewModel<LocationsArgs>
    {
		public IMvxAsyncCommand<Depot> ItemSelectedCommand { get; set; }

        /// <summary>
        /// Reflects the filtered Depots, not allDepots. FilterDepots raises it after each rebuild,
        /// since this computed property gets no notification of its own.
        /// </summary>
        public bool HasDepots => Depots.Count > 0;

        public string LocationTitle => ResourceLoader.GetString("FleetProfileLocations");

        public string SearchLocationsPlaceholder => ResourceLoader.GetString("Search");

        public string DepotsSearchText
        {
            get => depotsSearchText;
            set
            {
                SetProperty(ref depotsSearchText, value);
                // Every keystroke rebuilds the visible list from allDepots. If this is set before
                // ViewAppearing has loaded allDepots, the list stays empty until the load ends.
                FilterDepots(value);
            }
        }

        /// <summary>
        /// If depots are loaded but none match the search, this picks the "not found" text. If the
        /// fleet has no depots at all, it picks the plain empty text.
        /// </summary>
        public string EmptyDepotsText => allDepots.Any() ? ResourceLoader.GetString("NoLocationsFound") : ResourceLoader.GetString("NoLocations");

        public Fleet SelectedFleet
        {
            get => selectedFleet;
            // FleetName is raised here too, because it is computed from SelectedFleet.
            set
            {
                selectedFleet = value;
                RaisePropertyChanged(() => SelectedFleet);
                RaisePropertyChanged(() => FleetName);
            }
        }

        public string FleetName => SelectedFleet?.Name;

        public MvxObservableCollection<Depot> Depots { get; set; } = new MvxObservableCollection<Depot>();

        /// <summary>
        /// Set by Prepare or SetFleetId. It is protected so subclasses can pass it to their own
        /// services.
        /// </summary>
        protected int fleetId;
        string depotsSearchText;

        readonly IFleetService fleetService;
        readonly IAccountService accountService;

        /// <summary>
        /// The full, unfiltered list. It starts empty so that filtering and EmptyDepotsText work
        /// before the first load finishes.
        /// </summary>
        IReadOnlyCollection<Depot> allDepots = new List<Depot>();

        protected readonly IMvxNavigationService NavigationService;
        protected readonly IMvxMessenger Messenger;

        /// <summary>
        /// Limits the default-depot redirect to the first ViewAppeared of this instance, so coming
        /// back to the list does not redirect again.
        /// </summary>
        bool didDefaultDepotNavigation;

        Fleet selectedFleet;

        public LocationsViewModel(
            IFleetService fleetService,
            IMvxNavigationService navigationService,
            IResourceLoader resourceLoader,
            IAccountService accountService,
            IMvxMessenger messenger)
        {
            this.fleetService = fleetService;
            ResourceLoader = resourceLoader;
            this.accountService = accountService;
            NavigationService = navigationService;
            Messenger = messenger;

            ItemSelectedCommand = new BaseTrackedMvxAsyncCommand<Depot>(HandleItemSelected, "Shared");
            GoBackCommand = new BaseTrackedMvxAsyncCommand(GoBackToFromPage, "Shared");
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Relies on fleetId having already been set by Prepare.
            SelectedFleet = await fleetService.GetFleetByIdAsync(fleetId);
        }

        /// <summary>
        /// This is async void, so the view layer cannot await it, and navigation errors are not
        /// returned to the caller.
        /// </summary>
        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            await NavigateToDefaultDepotOnInitialLoad();
        }

        protected async Task NavigateToDefaultDepotOnInitialLoad()
        {
            if (didDefaultDepotNavigation)
            {
                return;
            }

            // The flag is set before the awaits, so a second ViewAppeared during the lookups
            // cannot start a second navigation.
            didDefaultDepotNavigation = true;

            var depotId = await accountService.RetrieveDefaultLocationIdForUser();
            // Example: the default id is 7, depot 7 has FleetId 3, and fleetId is 3, so the view
            // navigates to 7. A null id short-circuits, and GetDepotAsync is not called.
            var depotModel = depotId != null
                && (await fleetService.GetDepotAsync(depotId)).FleetId == fleetId;

            if (depotModel)
            {
                await Navigate(depotId.Value);
            }
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            await PopulateDepotsAsync();
        }

        public async Task HandleItemSelected(Depot depot)
        {
            // Clearing the search first resets Depots to the full list, so the list is unfiltered
            // when the user comes back.
            DepotsSearchText = string.Empty;
            await Navigate(depot.Id);
        }

        public async Task GoBackToFromPage()
        {
            await NavigationService.Close(this, CancellationToken.None);
        }

        public void SetFleetId(int fleetId) => this.fleetId = fleetId;

        /// <summary>
        /// Does nothing here. Subclasses choose the target page.
        /// </summary>
        protected virtual async Task Navigate(int depotId)
        {
        }

        async Task PopulateDepotsAsync()
        {
            // Passing null shows every depot, whatever DepotsSearchText currently holds.
            allDepots = await fleetService.GetDepotsAsync(fleetId);
            FilterDepots(null);
        }

        void FilterDepots(string text)
        {
            Depots.Clear();

            if (string.IsNullOrEmpty(text))
            {
                Depots.AddRange(allDepots);
            }
            else
            {
                // Matching is delegated to TextMatchHelper with the raw text. The lazy query is
                // enumerated by AddRange.
                var filteredDepots = allDepots.Where(depot => TextMatchHelper.DoesTextMatch(depot, text));
                Depots.AddRange(filteredDepots);
            }

            RaisePropertyChanged(() => HasDepots);
            RaisePropertyChanged(() => EmptyDepotsText);
        }

        /// <summary>
        /// MvvmCross calls this with the navigation argument before Initialize, which reads
        /// fleetId.
        /// </summary>
        public void Prepare(LocationsArgs parameter)
        {
            fleetId = parameter.FleetId;
        }
    }
}
