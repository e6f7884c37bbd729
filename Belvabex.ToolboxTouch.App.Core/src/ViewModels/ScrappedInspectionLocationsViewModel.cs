/*
 * Loads the depots of one fleet each time the view appears, keeps that full list, and shows a
 * filtered copy in Depots that follows the search text. The load reads fleetId, so SetFleetId has
 * to be called before the view appears, or the load asks for fleet 0. Each change to
 * DepotsSearchText rebuilds Depots through FilterDepots and re-raises HasDepots and
 * EmptyDepotsText. Picking a depot clears the search and opens the unsent scrapped inspection view
 * for that depot's id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using ModelDepot = Belvabex.ToolboxTouch.Domain.Model.Depot;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class ScrappedInspectionLocationsViewModel : MvxViewModel
    {
        public MvxObservableCollection<ModelDepot> Depots { get; private set; }
            = new MvxObservableCollection<ModelDepot>();

        private readonly IFleetService fleetService;
        private readonly IResourceLoader resourceLoader;
        private readonly IMvxNavigationService navigationService;

        /// <summary>
        /// Unfiltered result of the last successful load; Depots is rebuilt from it on every filter
        /// pass.
        /// </summary>
        private IReadOnlyCollection<ModelDepot> allDepots = new List<ModelDepot>();

        private int fleetId;
        private string depotsSearchText;

        public ScrappedInspectionLocationsViewModel(IFleetService fleetService,
                                          IResourceLoader resourceLoader,
                                          IMvxNavigationService navigationService)
        {
            this.fleetService = fleetService;
            this.resourceLoader = resourceLoader;
            this.navigationService = navigationService;

            ItemSelectedCommand = new MvxCommand<ModelDepot>(HandleItemSelected);
        }

        public bool HasDepots => Depots.Any();

        public string LocationTitle => resourceLoader?.GetString("FleetProfileLocations");

        public string SearchLocationsPlaceholder => resourceLoader?.GetString("Search");

        /// <summary>
        /// Picks one of two messages: if depots were loaded but none match the search, the no-match
        /// text; if the load returned none, the no-locations text.
        /// </summary>
        public string EmptyDepotsText => allDepots != null && allDepots.Any() ? resourceLoader.GetString("NoLocationsSearchMatch")
                                                         : resourceLoader.GetString("NoLocations");

        public IMvxCommand<ModelDepot> ItemSelectedCommand { get; private set; }

        public string DepotsSearchText
        {
            get => depotsSearchText;
            set
            {
                // The new text is stored first, then filtering runs on every set, even when the
                // value is unchanged.
                SetProperty(ref depotsSearchText, value);
                FilterDepots(value);
            }
        }

        public void SetFleetId(int fleetId)
        {
            this.fleetId = fleetId;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            PopulateDepotsAsync();
        }

        private void FilterDepots(string searchText)
        {
            // Clearing and refilling the same collection instance keeps bound views attached while
            // the list changes.
            Depots.Clear();

            // A null or empty search shows every loaded depot, so clearing the search box restores
            // the full list.
            if (string.IsNullOrEmpty(searchText))
            {
                Depots.AddRange(allDepots);
            }
            else
            {
                var filteredDepots = allDepots.Where(depot =>
                {
                    // Each depot is kept or dropped by TextMatchHelper against the current search
                    // text.
                    return TextMatchHelper.DoesTextMatch(depot, searchText);
                });

                Depots.AddRange(filteredDepots);
            }

            // Both properties are computed and have no setters, so their change must be raised by
            // hand after each rebuild.
            RaisePropertyChanged(nameof(HasDepots));
            RaisePropertyChanged(nameof(EmptyDepotsText));
        }

        private void HandleItemSelected(ModelDepot depot)
        {
            // Assigning the property, not the field, also runs FilterDepots, so the full list is
            // showing when the user comes back.
            DepotsSearchText = string.Empty;
            NavigateToScrappedInspection(depot.Id);
        }

        private void NavigateToScrappedInspection(int depotId)
        {
            var args = DepotNavigationArgs.ForScrappedInspection(depotId);
            navigationService.Navigate<UnsentScrappedInspectionViewModel, DepotNavigationArgs>(args);
        }

        /// <summary>
        /// Fire-and-forget from ViewAppearing; until the await finishes, allDepots holds the
        /// previous load or is empty.
        /// </summary>
        private async void PopulateDepotsAsync()
        {
            try
            {
                allDepots = await fleetService.GetDepotsAsync(fleetId);
                // Null shows every newly loaded depot.
                FilterDepots(null);
            }
            catch (System.Exception)
            {
                // The list keeps its last loaded state; the next appearance retries the load.
            }
        }
    }
}
