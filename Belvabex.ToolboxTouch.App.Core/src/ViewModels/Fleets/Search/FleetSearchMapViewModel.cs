/*
 * Loads the user's fleet items once in Initialize and keeps only location items that have
 * coordinates. Each one gets its distance from the device's last known position, and Locations
 * shows a filtered view ordered by distance. Typing into SearchText reruns the filter over the
 * cached list without reloading. The screen returns its result through the navigation service: the
 * chosen location on select, or null from GoBackCommand. Loading failures are reported to
 * analytics, and Locations is filled only if loading reaches the final filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Factory.Fleets;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets.Locations;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets.Search
{
    /// <summary>
    /// Fleet search on a map: every depot of the user's fleets that has coordinates, as pins and
    /// as a list sorted by distance from the user's last known position. Picking one closes the
    /// map and hands that location back to the fleet list; closing without a pick hands back null.
    /// </summary>
    public class FleetSearchMapViewModel : BaseViewModel, IMvxViewModel<FleetSearchMapNavigationArgs, LocationItemViewModel>
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IFleetService fleetService;
        private readonly IFleetItemFactory fleetItemFactory;
        private readonly IAnalyticsService analyticsService;

        /// <summary>
        /// The unfiltered cache; it starts empty, so filtering before Initialize finishes yields no
        /// locations rather than failing.
        /// </summary>
        private List<LocationItemViewModel> allLocations = new List<LocationItemViewModel>();
        private string searchText;
        private bool isListVisible;

        public FleetSearchMapViewModel(IMvxNavigationService navigationService,
            IFleetService fleetService,
            IFleetItemFactory fleetItemFactory,
            IAnalyticsService analyticsService,
            IResourceLoader resourceLoader)
        {
            this.navigationService = navigationService;
            this.fleetService = fleetService;
            this.fleetItemFactory = fleetItemFactory;
            this.analyticsService = analyticsService;
            ResourceLoader = resourceLoader;

            Title = ResourceLoader.GetString("Search");
            // Closing with null tells the caller that no location was chosen.
            GoBackCommand = new MvxAsyncCommand(() => navigationService.Close(this, null));
            SelectLocationCommand = new MvxAsyncCommand<LocationItemViewModel>(SelectLocation);
            ShowListCommand = new MvxCommand(() => IsListVisible = true);
            CloseListCommand = new MvxCommand(() => IsListVisible = false);
        }

        public IMvxAsyncCommand<LocationItemViewModel> SelectLocationCommand { get; private set; }
        public IMvxCommand ShowListCommand { get; private set; }
        public IMvxCommand CloseListCommand { get; private set; }

        /// <summary>
        /// The locations that match SearchText, nearest first.
        /// </summary>
        public MvxObservableCollection<LocationItemViewModel> Locations { get; } = new MvxObservableCollection<LocationItemViewModel>();

        public double? UserLatitude { get; private set; }
        public double? UserLongitude { get; private set; }

        public string SearchText
        {
            get => searchText;
            set
            {
                // The filter reruns on every assignment, even when the text is unchanged.
                SetProperty(ref searchText, value);
                ApplyFilter();
            }
        }

        public bool IsListVisible
        {
            get => isListVisible;
            set => SetProperty(ref isListVisible, value);
        }

        public void Prepare(FleetSearchMapNavigationArgs parameter)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            IsLoading = true;
            try
            {
                // Only LocationItemViewModel instances survive OfType, and of those only the ones
                // with coordinates.
                var items = fleetItemFactory.BuildFleetItems(await fleetService.BuildItemList());
                allLocations = items.OfType<LocationItemViewModel>().Where(location => location.HasCoordinates).ToList();

                // The position must be known before distances are computed, and the distances
                // before ApplyFilter sorts on them.
                await LoadUserPosition();
                foreach (var location in allLocations)
                {
                    location.UpdateDistanceFromUser(UserLatitude, UserLongitude);
                }

                ApplyFilter();
            }
            catch (Exception exception)
            {
                analyticsService.TrackError(exception);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// The last known position is enough to order the depots; without one (no permission, no
        /// fix, no platform support) the list keeps its name order and shows no distances.
        /// </summary>
        private async Task LoadUserPosition()
        {
            try
            {
                // GetLastKnownLocationAsync returns a cached fix or null and does not request a
                // new one.
                var position = await Geolocation.GetLastKnownLocationAsync();
                UserLatitude = position?.Latitude;
                UserLongitude = position?.Longitude;
            }
            catch (Exception exception)
            {
                analyticsService.TrackError(exception);
                UserLatitude = null;
                UserLongitude = null;
            }

            // Raised after either branch, so bound views update whether a position was found or
            // cleared.
            RaisePropertyChanged(nameof(UserLatitude));
            RaisePropertyChanged(nameof(UserLongitude));
        }

        private void ApplyFilter()
        {
            // Blank text matches everything. Locations without a distance sort last through
            // double.MaxValue, and equal distances fall back to the name, ignoring case in the
            // current culture. For example, distances 3.2, none and 1.5 come out as 1.5, 3.2, then
            // the one without a distance.
            var matches = allLocations
                .Where(location => string.IsNullOrWhiteSpace(SearchText) || location.IsMatch(SearchText))
                .OrderBy(location => location.DistanceFromUser ?? double.MaxValue)
                .ThenBy(location => location.PrimaryName, StringComparer.CurrentCultureIgnoreCase)
                .ToList();

            // The collection is refilled in place, so bindings to Locations keep the same
            // instance.
            Locations.Clear();
            Locations.AddRange(matches);
        }

        private async Task SelectLocation(LocationItemViewModel location)
        {
            // A null pick is ignored and the screen stays open.
            if (location == null)
            {
                return;
            }

            await navigationService.Close(this, location);
        }
    }
}
