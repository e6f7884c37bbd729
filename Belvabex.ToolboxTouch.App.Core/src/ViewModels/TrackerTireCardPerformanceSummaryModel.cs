/*
 * Builds the performance-summary card for one tracked tire. Initialize stores the tire and writes
 * the average of its two stock RTD readings back onto it. It then caches the damage list ordered
 * by code and resolves the mileage and tread unit labels from the depot's country. When a latest
 * inspection exists, it finds the vehicle, the mounting position and the matching axle standard to
 * compute the remaining tread percent and the depth-bar condition. The public properties are
 * computed on read from the stored tire and these cached values, so Initialize must finish before
 * they mean anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Colors;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class TrackerTireCardPerformanceSummaryModel : IListItem
    {
        private readonly IResourceLoader ResourceLoader;
        private readonly IMasterService masterService;
        private readonly IVehicleService vehicleService;
        private readonly IMaintenancePolicyService maintenancePolicyService;
        private readonly IFleetService fleetService;
        private readonly ITrackedTireService trackedTireService;
        private readonly IToolboxColors toolboxColors;

        /// <summary>
        /// Filled by Initialize and ordered by code. LastCondition searches it for the tire's
        /// DamageId, and it stays null until then, so LastCondition returns null before loading.
        /// </summary>
        private IEnumerable<Damage> Damages;

        public TrackerTireCardPerformanceSummaryModel(
            IResourceLoader resourceLoader,
            IMasterService masterService,
            IVehicleService vehicleService,
            IMaintenancePolicyService maintenancePolicyService,
            IFleetService fleetService,
            ITrackedTireService trackedTireService)
        {
            ResourceLoader = resourceLoader;
            this.masterService = masterService;
            this.vehicleService = vehicleService;
            this.maintenancePolicyService = maintenancePolicyService;
            this.fleetService = fleetService;
            this.trackedTireService = trackedTireService;
            // Colors are not injected; each instance creates its own ToolboxColors for
            // VehicleStatusColor.
            toolboxColors = new ToolboxColors();
        }

        public async Task Initialize(TrackedTire trackedTire)
        {
            TrackedTire = trackedTire;

            // Overwrites LastInspectionAvgRTD on the passed-in tire with the average of StockRtd1
            // and StockRtd2. That value then feeds RemainingTreadDepth, the percentage and the
            // depth bar.
            TrackedTire.LastInspectionAvgRTD = MathHelper.GetAverage(TrackedTire.StockRtd1, TrackedTire.StockRtd2);

            // This local has the same name as the field and hides it, so the explicit this. on the
            // next line is what stores the sorted list.
            var Damages = await masterService.GetDamagesAsync();

            this.Damages = Damages.OrderBy(x => x.Code);

            var country = await fleetService.GetCountryByDepotAsync(TrackedTire.FleetDepotId);
            // Without a country, both unit labels stay null. The interpolation in
            // GetValueWithLabel then renders null as empty, so a mileage of 1200 shows as "1200 "
            // with a trailing space.
            if (country != null)
            {
                MileageUnitOfMeasure = ResourceLoader.GetString(country.UOMMileageEnum.GetResourceCode());
                TreadUnitOfMeasure = ResourceLoader.GetString(country.UOMTreadDepthEnum.GetResourceCode());

                if (country.UOMTreadDepthEnum == TreadDepthUnit.ThirtySeconds)
                {
                    TreadUnitOfMeasure = "/" + TreadUnitOfMeasure;
                }
                else
                {
                    TreadUnitOfMeasure = " " + TreadUnitOfMeasure;
                }
            }

            // Getting Latest Tracked Tire Inspection Record.
            var trackedTireInspection = await trackedTireService.GetTrackedTireInspectionByTrackedTireId(TrackedTire.Id);

            // Without an inspection record, RemainingTreadPercent and TreadDepthCondition stay
            // null. Inside this branch, the standard is the first one for the vehicle whose
            // AxleCode equals the mounting position's axle number as text; for example, axle 2
            // matches AxleCode "2".
            if (trackedTireInspection != null)
            {
                // Getting Vehicle of Inspection.
                var vehicle = await vehicleService.GetVehicleAsync(trackedTireInspection.IndividualVehicleId);

                // Get Mounting Positions for vehicle layout.
                var mountingPositions = await masterService.GetVehicleLayoutMountingPositionsAsync(vehicle.VehicleLayoutId);

                // Getting Latest Vehicle Mointing Position that matches the Tracked Inspection.
                var mountingPosition = mountingPositions.FirstOrDefault(mp => mp.MountingPositionCode == trackedTireInspection.MountingPositionCode);

                // Getting Appropriate Vehicle Standard.
                var standard = (await maintenancePolicyService.GetStandardsByVehicle(vehicle))
                    .FirstOrDefault(s => s.AxleCode == mountingPosition.AxleNumber.ToString());

                // Calculating Remaining Tread Percentage.
                RemainingTreadPercent = CalculateRemainingTreadPercent(vehicle, standard);

                // Setting Conditions for DepthBar.
                TreadDepthCondition = TreadDepthCondition.Get(standard);
                // The depth bar's first depth is the averaged stock RTD computed at the start of
                // Initialize, not a reading taken from the inspection record.
                TreadDepthCondition.CurrentDepths.DepthOne = TrackedTire.LastInspectionAvgRTD;
            }
        }

        private TrackedTire TrackedTire { get; set; }

        public string MainText => null;

        public string Label_LastCondition => ResourceLoader.GetString("LastCondition");

        public string Label_LastSeenOn => ResourceLoader.GetString("LastSeenOn");

        public string Label_RemainingTread => ResourceLoader.GetString("RemainingTread");

        public string Label_Status => ResourceLoader.GetString("Status");

        public string Label_TotalMileage => ResourceLoader.GetString("TotalMileage");

        public string Label_TotalHours => ResourceLoader.GetString("TotalHours");

        private string MileageUnitOfMeasure { get; set; }

        public string TreadUnitOfMeasure { get; private set; }

        /// <summary>
        /// Unlike the mileage unit, the hours unit is a fixed resource and does not depend on the
        /// depot's country.
        /// </summary>
        private string HoursUnitOfMeasure => ResourceLoader.GetString("HourAbbreviation");

        public string RemainingTreadPercent { get; private set; }

        public double? RemainingTreadDepth => TrackedTire?.LastInspectionAvgRTD;

        public TreadDepthCondition TreadDepthCondition { get; private set; }

        public DateTime? LastSeenOn => TrackedTire?.LastTouchDate;

        /// <summary>
        /// Converts the tire's status by its name, so that name must exist in TrackedTireStatus for
        /// Enum.Parse to succeed.
        /// </summary>
        public TrackedTireStatus Status => (TrackedTireStatus)Enum.Parse(typeof(TrackedTireStatus), TrackedTire?.Status.ToString());

        /// <summary>
        /// Only OnVehicle gets the on-vehicle color; every other status uses the primary foreground
        /// color.
        /// </summary>
        public string VehicleStatusColor => (Status != TrackedTireStatus.OnVehicle) ? toolboxColors.PrimaryForeColor : toolboxColors.OnVehicleColor;

        public string LastCondition => Damages?.FirstOrDefault(d => d.Id == TrackedTire.DamageId)?.DisplayName;

        public string TotalMileage => GetValueWithLabel(TrackedTire?.ActualMileage, MileageUnitOfMeasure);

        public string TotalHours => GetValueWithLabel(TrackedTire?.ActualHours, HoursUnitOfMeasure);

        /// <summary>
        /// Example: an initial depth of 20, a pullpoint of 4 and an averaged last depth of 12 give
        /// (12-4)/(20-4) = 0.5, which "P0" formats as 50% in the current culture. Depths below the
        /// pullpoint clamp to 0%, and depths above the initial one clamp to 100%. Returns null when
        /// any input is missing. vehicle is only checked for null.
        /// </summary>
        private string CalculateRemainingTreadPercent(Vehicle vehicle, IVehicleStandard standard)
        {
            if (TrackedTire.LastInspectionAvgRTD == null || TrackedTire.InitialStockRtd1 == null)
                return null;

            if (vehicle == null)
                return null;

            if (standard == null || standard.Pullpoint == null)
                return null;

            var initThreadDepth = (double)TrackedTire.InitialStockRtd1;
            var lastRemainingThreadDepth = (double)TrackedTire.LastInspectionAvgRTD;
            var pullpoint = (double)standard.Pullpoint;

            var thenominator = initThreadDepth - pullpoint;
            // With doubles, a zero denominator gives infinity or NaN rather than an exception, and
            // NaN survives the clamp, so returning null keeps such text off the card.
            if (thenominator == 0)
                return null;

            var percentage = (lastRemainingThreadDepth - pullpoint) / thenominator;
            percentage = Math.Min(Math.Max(0, percentage), 1);

            return percentage.ToString("P0");
        }

        /// <summary>
        /// A null value yields null so nothing is shown. Otherwise the value and label are joined
        /// by a space, for example 15000 and a label "km" give "15000 km".
        /// </summary>
        private string GetValueWithLabel<T>(T? value, string label) where T : struct
        {
            return value == null ? null : $"{ value} {label}";
        }
    }
}
