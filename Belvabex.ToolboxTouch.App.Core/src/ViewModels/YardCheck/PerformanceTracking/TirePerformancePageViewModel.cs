/*
 * Shows one performance-tracked tire: its product details, its mount reading, the current readings
 * passed in and its dated history, and lets the user stop tracking it. MvvmCross calls Prepare
 * with the navigation args before Initialize. Initialize then loads product info, the vehicle and
 * the history and raises every property once, since most values here are computed getters over
 * plain fields. Closing hands the caller either null (back) or the same tire marked inactive and
 * updated, as the navigation result.
 */
using Belvabex.ToolboxTouch.App.Core.Command.YardCheck;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Args;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.PerformanceTracking;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces.Tires;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking
{
    public class TirePerformancePageViewModel : MvxViewModel<TirePerformanceNavigationArgs, PerformanceTrackingTire>
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly IMvxNavigationService _navigationService;
        private readonly IPerformanceTrackingService _performanceTrackingService;
        private readonly IVehicleService _vehicleService;
        /// <summary>
        /// Set in Prepare, and every mount and retread getter dereferences it, so those getters are
        /// only valid after Prepare.
        /// </summary>
        protected PerformanceTrackingTire tire;
        /// <summary>
        /// Null until Initialize loads it, so size, brand and pattern read null before then.
        /// </summary>
        private ITireProductInfo _productInfo;
        public string CasingValue { get; private set; }
        /// <summary>
        /// Loaded in Initialize, and until then both track-by flags read false.
        /// </summary>
        private Vehicle vehicle;

        public TirePerformancePageViewModel(IResourceLoader resourceLoader, IMvxNavigationService navigationService, IPerformanceTrackingService performancetrackingService, IVehicleService vehicleService)
        {
            _resourceLoader = resourceLoader;
            _navigationService = navigationService;
            _performanceTrackingService = performancetrackingService;
            _vehicleService = vehicleService;

            // Created here so stop-tracking can be bound at once, whereas GoBackCommand only
            // exists after Initialize.
            StopPerformanceTrackingCommand = new MvxAsyncCommand(DoStopTrackingAsync);
        }

        public string Title => _resourceLoader.GetString("TirePerformance");

        public string TirePerformanceHeaderLabel => _resourceLoader.GetString("TireDetails");
        public string TireSizeLabel => _resourceLoader.GetString("TireSizes");
        public string BrandLabel => _resourceLoader.GetString("Brand");
        public string PatternLabel => _resourceLoader.GetString("Pattern");
        public string RetreadLabel => _resourceLoader.GetString("Retread");
        public string CasingLabel => _resourceLoader.GetString("Casing");

        public string TireSizeValue => _productInfo?.Size;
        public string BrandValue => _productInfo?.BrandName;
        public string PatternValue => _productInfo?.PatternName;

        //mount
        public string MountDetailsHeaderLabel => _resourceLoader.GetString("MountDetails");
        public string MountDateLabel => _resourceLoader.GetString("Date");
        public string MountOdometerMilesReadingLabel => _resourceLoader.GetString("MountVehicleMileage");
        public string MountOdometerHoursReadingLabel => _resourceLoader.GetString("MountEngineHours");
        public string MountRTDLabel => _resourceLoader.GetString("RTD");


        /// <summary>
        /// Every mount value goes through HasOdometer, so a tire without a fitment reading shows no
        /// date and "--" for both readings.
        /// </summary>
        public DateTime? MountDateValue => HasOdometer ? tire.FitmentPerformanceTrackingOdometerReading.OdometerDate : null;
        public string MountOdometerMilesReadingValue => HasOdometer && tire.FitmentPerformanceTrackingOdometerReading.Odometer != null ? tire.FitmentPerformanceTrackingOdometerReading.Odometer.ToString() : "--";
        public string MountOdometerHoursReadingValue => HasOdometer && tire.FitmentPerformanceTrackingOdometerReading.OdometerByHours != null ? tire.FitmentPerformanceTrackingOdometerReading.OdometerByHours.ToString() : "--";

        private bool HasOdometer => tire.FitmentPerformanceTrackingOdometerReading != null;

        /// <summary>
        /// A null fitment tread depth shows as "--".
        /// </summary>
        public string MountRTDValue => tire.FitmentTreadDepth != null ? tire.FitmentTreadDepth?.ToString() : "--";
        public string RetreadValue => _resourceLoader.GetString(tire.IsRetread ? "Yes" : "No");


        public string StopTrackingButtonLabel => _resourceLoader.GetString("StopTrackingWheelPosition");

        //current
        public string UpdatePerformanceDetailsHeaderLabel => _resourceLoader.GetString("UpdatePerformanceDetails");
        public string CurrentRTDLabel => _resourceLoader.GetString("CurrentRTD");
        public string CurrentVehicleMileageLabel => _resourceLoader.GetString("CurrentVehicleMileage");
        public string CurrentEngineHoursLabel => _resourceLoader.GetString("CurrentEngineHours");

        private string currentRTDValue;

        public string CurrentRTDValue
        {
            // A null or empty backing value shows as "--", and the same rule holds for mileage and
            // engine hours below.
            get => string.IsNullOrEmpty(currentRTDValue) ? "--" : currentRTDValue;
            set => SetProperty(ref currentRTDValue, value);
        }

        private string currentVehicleMileageValue;

        public string CurrentVehicleMileageValue
        {
            get => string.IsNullOrEmpty(currentVehicleMileageValue) ? "--" : currentVehicleMileageValue;
            set => SetProperty(ref currentVehicleMileageValue, value);
        }

        private string currentEngineHoursValue;

        public string CurrentEngineHoursValue
        {
            get => string.IsNullOrEmpty(currentEngineHoursValue) ? "--" : currentEngineHoursValue;
            set => SetProperty(ref currentEngineHoursValue, value);
        }

        /// <summary>
        /// The == true comparison turns a missing vehicle or a null flag into false.
        /// </summary>
        public bool IsVehicleTrackByHours => vehicle?.TrackByHours == true;
        public bool IsVehicleTrackByMileage => vehicle?.TrackByMileage == true;

        public string PerformanceHistoryLabel => _resourceLoader.GetString("PerformanceHistory");

        private List<TirePerformanceHistoryListItemViewModel> historyElements;
        public List<TirePerformanceHistoryListItemViewModel> HistoryElements
        {
            get => historyElements;
            set => SetProperty(ref historyElements, value);
        }

        public IMvxAsyncCommand GoBackCommand { get; set; }
        public IMvxAsyncCommand StopPerformanceTrackingCommand { get; set; }

        public override void Prepare(TirePerformanceNavigationArgs parameter)
        {
            tire = parameter.PerformanceTrackingTire;
            // The values are stored as text. If one is a nullable without a value, its ToString
            // gives an empty string, which the getters then show as "--".
            CurrentRTDValue = parameter.CurrentRTD.ToString();
            CurrentEngineHoursValue = parameter.OdometerByHours.ToString();
            CurrentVehicleMileageValue = parameter.Odometer.ToString();
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            GoBackCommand = new YardCheckTrackedMvxAsyncCommand(GoBack);

            // Product info is looked up by the tracking tire's Id, not by a product id.
            _productInfo = await _performanceTrackingService.GetPerformanceTrackedTireProductInfo(tire.Id);

            vehicle = await _vehicleService.GetVehicleAsync(tire.IndividualVehicleId);

            // Only retreads show a casing, taken from the linked fleet new tire's product name,
            // and anything missing gives "--".
            CasingValue = tire.IsRetread ? (tire.FleetNewTire?.ProductName ?? "--") : "--";

            // Newest entries come first, and entries with a null DateValue sort last under
            // descending order.
            var historyData = (await _performanceTrackingService.GetPerformanceTrackingHistoryByTireId(tire.Id)).
                OrderByDescending(x => x.DateValue).ToList();

            HistoryElements = historyData.Select(x => new TirePerformanceHistoryListItemViewModel(_resourceLoader, x)).ToList();

            // This is needed because _productInfo, vehicle, CasingValue and the getters built on
            // them raise no change events of their own.
            await this.RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Closing with null tells the caller nothing changed.
        /// </summary>
        private async Task GoBack() => await _navigationService.Close(this, null);

        private async Task DoStopTrackingAsync()
        {
            // This method saves nothing itself; the flagged tire is handed back as the close
            // result.
            tire.IsActive = false;
            tire.IsUpdated = true;

            await _navigationService.Close(this, tire);
        }
    }
}
