/*
 * Represents one vehicle in the tracker inspection list. The static Create loads the vehicle's
 * tracked tire inspections, maintenance standards and defaults, builds a color manager and a
 * layout view model from them, and flags whether unknown tires are mounted. Critical and warning
 * counts come from a color computed per mounting position. SetTirematicsData merges sensor
 * pressures into the inspection list and UpdateInspections replaces that list; both recompute the
 * colors and push them to the layout buttons, so the counts and the drawn layout stay in step.
 */
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core.ViewModels.VehicleLayouts;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using MvvmCross;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection
{
    public class TrackerVehicleViewModel : MvxNotifyPropertyChanged, IListItem
    {
        private readonly IResourceLoader resourceLoader;
        private List<TrackedTireInspection> trackedTireInspections;
        private TrackedTireInspectionColorManager colorManager;
        private TirematicsVehicleEntity tirematicsData;
        private List<KeyValuePair<string, string>> mountingPositionColors;

        /// <summary>
        /// Private so instances come only from Create, which gathers the async data this
        /// constructor needs.
        /// </summary>
        private TrackerVehicleViewModel(
            IResourceLoader resourceLoader,
            TrackedTireInspectionColorManager colorManager,
            IVehicleLayoutUserControlViewModel vehicleLayoutViewModel,
            Vehicle vehicle,
            List<TrackedTireInspection> trackedTireInspections
        )
        {
            this.resourceLoader = resourceLoader;
            this.VehicleLayoutViewModel = vehicleLayoutViewModel;
            this.colorManager = colorManager;
            this.Vehicle = vehicle;
            this.trackedTireInspections = trackedTireInspections;

            // Runs while TirematicsData is still null, so the first colors come from the
            // inspections alone.
            RefreshMountingPositionColors();
        }

        public static async Task<TrackerVehicleViewModel> Create(
            IResourceLoader resourceLoader,
            VehicleLayoutViewModelBuilder layoutViewModelBuilder,
            Vehicle vehicle,
            IInspectionService inspectionService,
            IMaintenancePolicyService maintenancePolicyService,
            List<Damage> damages,
            IEnumerable<VehicleLayoutMountingPosition> mountingPositions,
            IEnumerable<VehicleLayoutAxle> layoutAxles

        )
        {
            var inspections = await inspectionService.GetTrackedTireInspectionsByIndividualVehicleIdAsync(vehicle.Id);
            var vehicleStandards = await maintenancePolicyService.GetStandardsByVehicle(vehicle);
            var vehicleDefaults = await maintenancePolicyService.GetDefaultsByVehicle(vehicle);
            var colorManager = new TrackedTireInspectionColorManager(vehicleStandards, vehicleDefaults, layoutAxles, mountingPositions, damages);
            var vehicleLayoutViewModel = layoutViewModelBuilder.BuildVehicleLayoutViewModel(vehicle, inspections, colorManager);

            // True when any tracked tire currently in the vehicle is marked unknown; the flag is
            // set on the passed Vehicle object itself, so the caller's instance changes too.
            vehicle.HasUnknownTiresMounted = (await inspectionService.GetTrackedTiresInVehicle(vehicle.Id)).Any(tt => tt.IsUnknownTire);

            return new TrackerVehicleViewModel(
                resourceLoader,
                colorManager,
                vehicleLayoutViewModel,
                vehicle,
                inspections
            );
        }

        public string CriticalLabel => "\uf06a";  //ICON_EXCLAMATION_CIRCLE;

        public string WarningLabel => "\uf071";   //ICON_EXCLAMATION_TRIANGLE;

        public string NeedsPolicyLabel => resourceLoader.GetString("NeedsPolicy");

        public string LastInspectionDateLabel => resourceLoader.GetString("LastInspected");

        public string LastCommunicatedDateLabel => resourceLoader.GetString("LastCommunicated");

        public string LastInspectionDateValue
        {
            get
            {
                var lastInspection = Vehicle.LastInspectionDateTime?.Date;
                var today = DateTime.Today;

                // Compares calendar dates only, so an inspection at any time today shows the
                // localized "Today" text; any other date, or none, falls back to the vehicle's own
                // formatted text.
                if (lastInspection.HasValue && lastInspection == today)
                {
                    return resourceLoader.GetString("Today");
                }
                else
                {
                    return Vehicle.LastInspectionDateTimeText;
                }
            }
        }

        public IVehicleLayoutUserControlViewModel VehicleLayoutViewModel { get; }

        public Vehicle Vehicle { get; set; }

        public bool HasMaintenancePolicy => Vehicle.HasMaintenancePolicy;

        public bool IsTirematicsEquipped => Vehicle.IsTirematicsEquipped;

        public string MainText => Vehicle.Number;

        TirematicsVehicleEntity TirematicsData
        {
            get => tirematicsData;
            set
            {
                // Also raises change notices for the two values derived from this data, since they
                // have no backing field of their own.
                SetProperty(ref tirematicsData, value);
                RaisePropertyChanged(nameof(LastCommunicatedDateValue));
                RaisePropertyChanged(nameof(TirematicsVehicleStatus));
            }
        }

        public DateTime? LastCommunicatedDateValue => TirematicsData?.VehicleLastSeen;

        /// <summary>
        /// With no sensor data the status is the enum cast of -1.
        /// </summary>
        public TirematicsVehicleStatus TirematicsVehicleStatus => (TirematicsVehicleStatus) (TirematicsData?.VehicleStatus ?? -1);

        public bool IsTirematicsMissing => TirematicsVehicleStatus == TirematicsVehicleStatus.Missing;

        List<KeyValuePair<string, string>> MountingPositionColors
        {
            get => mountingPositionColors;
            set
            {
                // Every count and flag below is computed from this list, so setting it notifies
                // each of them.
                SetProperty(ref mountingPositionColors, value);
                RaisePropertyChanged(nameof(CriticalCount));
                RaisePropertyChanged(nameof(HasCriticalConditions));
                RaisePropertyChanged(nameof(WarningCount));
                RaisePropertyChanged(nameof(HasWarningConditions));
            }
        }

        /// <summary>
        /// Counts positions whose color string exactly matches this literal; the comparison is
        /// case-sensitive, so the same color written in lower case would not count.
        /// </summary>
        public int CriticalCount => MountingPositionColors.Count(mpc => mpc.Value == "#CF3135");

        public bool HasCriticalConditions => CriticalCount > 0;

        public int WarningCount => MountingPositionColors.Count(mpc => mpc.Value == "#FF8B03");

        public bool HasWarningConditions => WarningCount > 0;

        /// <summary>
        /// Counts every mounting position that has a color entry, whatever the color.
        /// </summary>
        public int HasInfoCount => MountingPositionColors.Count;

        private void RefreshMountingPositionColors()
        {
            // Passes the sensor position details when tirematics data is present, otherwise null,
            // so the colors reflect both manual inspections and the latest sensor readings.
            MountingPositionColors = colorManager.GetMountingPositionColors(trackedTireInspections, TirematicsData?.PositionDetails, null);
        }

        public void SetTirematicsData(TirematicsVehicleEntity tirematicsData)
        {
            TirematicsData = tirematicsData;

            // Only positions that report a pressure are merged; the others leave their inspection
            // untouched.
            foreach (var positionDetail in tirematicsData.PositionDetails)
            {
                if (positionDetail.PressureValue != null)
                {
                    var inspection = trackedTireInspections.FirstOrDefault(m => m.MountingPositionCode == positionDetail.Code);

                    // A position with a sensor reading but no inspection gets a new inspection
                    // added to the list, so it receives a color too.
                    if (inspection == null)
                    {
                        inspection = new TrackedTireInspection
                        {
                            MountingPositionCode = positionDetail.Code,
                            FitmentIsCapPresent = true
                        };

                        trackedTireInspections.Add(inspection);
                    }

                    // Keeps the inspected pressure unless the sensor data is newer. With an
                    // inspection at 11:00, a position last communicated at 10:00 and last
                    // inspected at 9:00 is skipped, but one communicated at 12:00 overwrites the
                    // pressure. Missing dates count as DateTime.MinValue, so a new entry with no
                    // inspection date takes any dated reading.
                    if (positionDetail.LastCommunicatedAt.GetValueOrDefault() <= inspection.LastInspectionDate.GetValueOrDefault() &&
                        positionDetail.LastInspectedAt.GetValueOrDefault() <= inspection.LastInspectionDate.GetValueOrDefault())
                    {
                        continue;
                    }

                    inspection.LastInspectionPressure = positionDetail.PressureValue;
                }
            }

            // Colors are recomputed once after all merges and then pushed to the layout, so the
            // buttons match the updated counts.
            RefreshMountingPositionColors();
            VehicleLayoutViewModel.UpdateButtonsBackground(MountingPositionColors);
        }

        /// <summary>
        /// Replaces the list rather than merging into it, so pressures merged earlier from sensor
        /// data remain only if the new list carries them.
        /// </summary>
        public void UpdateInspections(List<TrackedTireInspection> inspections)
        {
            trackedTireInspections = inspections;
            RefreshMountingPositionColors();
            VehicleLayoutViewModel.UpdateButtonsBackground(MountingPositionColors);
        }
    }
}
