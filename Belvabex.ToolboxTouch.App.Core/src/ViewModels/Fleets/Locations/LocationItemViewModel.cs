using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Navigation;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets.Locations
{
    /// <summary>
    /// One depot (location) row of the fleet list and of the map search: the depot's name and
    /// address, its fleet, and its distance from the user once the user's position is known. Its
    /// search words are the depot's, so text search finds the location by its own name, SAP
    /// account, street, city or region.
    /// </summary>
    public class LocationItemViewModel : FleetItemViewModel
    {
        private double? distanceFromUser;

        public LocationItemViewModel(IMvxNavigationService navigationService,
            User user,
            DepotModel depotModel,
            FleetModel fleetModel,
            UserFavourite userFavourite,
            IResourceLoader resourceLoader)
            : base(navigationService, user, fleetModel, userFavourite, resourceLoader)
        {
            Depot = depotModel;

            BuildLocationSearchWords();
        }

        public DepotModel Depot { get; }

        public override string PrimaryName => Depot?.GetDisplayName();

        public override string SecondaryName => FleetModel?.GetDisplayName();

        /// <summary>
        /// City, region and postal code on one line, e.g. "Springfield, IL 62701"; empty when the
        /// depot has none of them.
        /// </summary>
        public string DepotAddress
        {
            get
            {
                var cityAndRegion = string.Join(", ", new[] { Depot?.PlaceName, Depot?.RegionName }.Where(part => !string.IsNullOrWhiteSpace(part)));
                return string.Join(" ", new[] { cityAndRegion, Depot?.PostalCode }.Where(part => !string.IsNullOrWhiteSpace(part)));
            }
        }

        /// <summary>
        /// Street line and city line together, as copied to the clipboard.
        /// </summary>
        public string FullAddress => string.Join(Environment.NewLine, new[] { Depot?.AddressLine1, DepotAddress }.Where(part => !string.IsNullOrWhiteSpace(part)));

        public bool IsAddressLineVisible => !string.IsNullOrWhiteSpace(Depot?.AddressLine1);

        /// <summary>
        /// The city line also carries the SAP account, so it shows while either is present.
        /// </summary>
        public bool IsCityStateZipLineVisible => !string.IsNullOrWhiteSpace(DepotAddress) || Depot?.SAPAccount != null;

        public bool HasCoordinates => Depot?.Latitude != null && Depot?.Longitude != null;

        /// <summary>
        /// Kilometres from the user's last known position; null until that position is known.
        /// </summary>
        public double? DistanceFromUser
        {
            get => distanceFromUser;
            private set
            {
                SetProperty(ref distanceFromUser, value);
                RaisePropertyChanged(nameof(ShouldShowDistance));
                RaisePropertyChanged(nameof(DistanceFromUserText));
            }
        }

        public bool ShouldShowDistance => DistanceFromUser.HasValue;

        public string DistanceFromUserText => DistanceFromUser.HasValue
            ? string.Format(CultureInfo.CurrentCulture, "{0:0.0} km", DistanceFromUser.Value)
            : string.Empty;

        /// <summary>
        /// Works out the great-circle distance from the user's position; a depot without
        /// coordinates, or an unknown user position, shows no distance.
        /// </summary>
        public void UpdateDistanceFromUser(double? userLatitude, double? userLongitude)
        {
            if (!HasCoordinates || userLatitude == null || userLongitude == null)
            {
                DistanceFromUser = null;
                return;
            }

            DistanceFromUser = CalculateDistanceInKilometres(userLatitude.Value, userLongitude.Value, Depot.Latitude.Value, Depot.Longitude.Value);
        }

        protected override async Task NavigateToManage()
        {
            await NavigationService.Navigate<ManageLocationViewModel, ManageLocationArgs>(new ManageLocationArgs(FleetModel, UserFavourite, this));
        }

        private void BuildLocationSearchWords()
        {
            // The base has put the fleet's name under the name key; a location is found by its
            // own name.
            SearchDictionary[SEARCH_NAME] = TextMatchHelper.CleanWord(Depot?.GetDisplayName());

            AddSearchWord(SEARCH_SAP, Depot?.SAPAccount?.ToString());
            AddSearchWord(SEARCH_ADDRESS, Depot?.AddressLine1);
            AddSearchWord(SEARCH_CITY, Depot?.PlaceName);
            AddSearchWord(SEARCH_STATE, Depot?.RegionName);
        }

        private void AddSearchWord(string key, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                SearchDictionary[key] = TextMatchHelper.CleanWord(value);
            }
        }

        private static double CalculateDistanceInKilometres(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            const double earthRadiusInKilometres = 6371.0;
            double ToRadians(double degrees) => degrees * Math.PI / 180.0;

            var latitudeDelta = ToRadians(latitude2 - latitude1);
            var longitudeDelta = ToRadians(longitude2 - longitude1);
            var a = Math.Sin(latitudeDelta / 2) * Math.Sin(latitudeDelta / 2) +
                    Math.Cos(ToRadians(latitude1)) * Math.Cos(ToRadians(latitude2)) *
                    Math.Sin(longitudeDelta / 2) * Math.Sin(longitudeDelta / 2);
            return earthRadiusInKilometres * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }
}
