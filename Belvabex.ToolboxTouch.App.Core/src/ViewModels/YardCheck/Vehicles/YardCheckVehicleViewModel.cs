/*
 * Backs one vehicle row in a yard-check list. It shows the vehicle number, the last inspection
 * date, the warning and immediate-action counts with their colours, and a performance-tracking
 * flag, and it offers a delete command. Initialize must be awaited to fill the counts and the
 * tracking flag, since the constructor only stores its inputs. Deleting asks for confirmation,
 * removes the vehicle through the vehicle service, then passes this item to the onDelete callback
 * so the owner can drop it from its list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Colors;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.PerformanceTracking;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles
{
    public class YardCheckVehicleViewModel : MvxNotifyPropertyChanged, IListItem
    {
        private readonly IDialogManager dialogManager;
        private readonly IResourceLoader resourceLoader;
        private readonly IAnalyticsService analyticsService;
        private readonly IVehicleService vehicleService;
        private readonly IMasterService masterService;
        private readonly IPerformanceTrackingService performanceTrackingService;
        private readonly bool canAccessPerformanceTracking;
        private readonly VehicleConditionLookups vehicleConditionLookups;
        /// <summary>
        /// Colour used for a count label when its count is zero.
        /// </summary>
        private const string INACTIVE_COLOR_HEX = "#2C2C2C";
        private readonly int untrackedInspectionGroupId;
        private readonly ToolboxColors toolboxColors;
        private readonly Action<IListItem> onDelete;
        private bool isActivePerformanceTrackingVehicle;

        public YardCheckVehicleViewModel(IDialogManager dialogManager, IResourceLoader resourceLoader, IAnalyticsService analyticsService, IVehicleService vehicleService, Vehicle vehicle, UntrackedInspection untrackedInspection, int untrackedInspectionGroupId, Action<IListItem> onDelete,
            VehicleConditionLookups vehicleConditionLookups, IMasterService masterService, IPerformanceTrackingService performanceTrackingService, bool canAccessPerformanceTracking)
        {
            this.dialogManager = dialogManager;
            this.resourceLoader = resourceLoader;
            this.analyticsService = analyticsService;
            this.vehicleService = vehicleService;
            this.masterService = masterService;
            this.performanceTrackingService = performanceTrackingService;
            this.canAccessPerformanceTracking = canAccessPerformanceTracking;
            Vehicle = vehicle;
            Inspection = untrackedInspection;
            this.untrackedInspectionGroupId = untrackedInspectionGroupId;
            this.onDelete = onDelete;
            DeleteVehicleCommand = new MvxAsyncCommand(DoDeleteVehicle);
            this.vehicleConditionLookups = vehicleConditionLookups;
            toolboxColors = new ToolboxColors();
        }

        public IMvxAsyncCommand DeleteVehicleCommand { get; set; }
        public Vehicle Vehicle { get; set; }
        public UntrackedInspection Inspection { get; set; }

        /// <summary>
        /// These auto-properties raise no change notification, so bound views see the counts, and
        /// the colours derived from them, only if they read them after Initialize finishes.
        /// </summary>
        public int WarningCount { get; set; }
        public int ImmediateActionCount { get; set; }

        /// <summary>
        /// Standards come from the lookups passed in; without them no condition counts are loaded.
        /// </summary>
        public bool HasStandards => vehicleConditionLookups.Standards != null;

        public string MainText => Vehicle.Number;

        public bool IsTirematicsEquipped => Vehicle.IsTirematicsEquipped;
        public string TirematicsIconValue => "\uF8DD";
        public string LastInspectionDatePrompt => resourceLoader.GetString("LastInspected");
        public string ImmediateActionLabelText => resourceLoader.GetString("ImmediateActions") + ":";
        public string WarningCountLabelText => resourceLoader.GetString("Warnings") + ":";
        public string NeedsPolicyLabel => resourceLoader.GetString("NeedsPolicy");

        public bool HasMaintenancePolicy => Vehicle.HasMaintenancePolicy;

        public string WarningCountColor => WarningCount > 0 ? toolboxColors.Warning : INACTIVE_COLOR_HEX;

        public string ImmediateActionCountColor => ImmediateActionCount > 0 ? toolboxColors.Critical : INACTIVE_COLOR_HEX;

        public string LastInspectionDateValue
        {
            get
            {
                // A missing date compares unequal to today, so it falls back to the vehicle's own
                // text; only a date matching today shows the localised Today string.
                var lastInspectionDate = Vehicle.LastInspectionDateTime?.Date;
                return lastInspectionDate == DateTime.Today
                    ? resourceLoader.GetString("Today")
                    : Vehicle.LastInspectionDateTimeText;
            }
        }

        /// <summary>
        /// A vehicle can be deleted only when it allows deletion, was created during this
        /// yard-check group, and the inspection is absent or has a negative Id.
        /// </summary>
        public bool CanDelete => Vehicle.CanDelete && Vehicle.CreatedDuringInspectionId == untrackedInspectionGroupId
                                                          && (Inspection == null || Inspection.Id < 0);

        public bool IsActivePerformanceTrackingVehicle
        {
            get => isActivePerformanceTrackingVehicle;
            set => SetProperty(ref isActivePerformanceTrackingVehicle, value);
        }

        /// <summary>
        /// Counts are loaded before the tracking flag; the two awaits run one after the other.
        /// </summary>
        public async Task Initialize()
        {
            await SetConditionCount();
            await SetPerformanceTrackingStatus();
        }

        public async Task SetConditionCount()
        {
            // don't request the values if we have no standards defined
            if (!HasStandards)
                return;

            // Both counts come from extension methods on the inspection, which use the same
            // services and lookups.
            WarningCount = await Inspection.GetWarningConditionCountAsync(vehicleService, vehicleConditionLookups, masterService);
            ImmediateActionCount = await Inspection.GetImmediateActionConditionCountAsync(vehicleService, vehicleConditionLookups,
                masterService);
        }

        private async Task SetPerformanceTrackingStatus()
        {
            // Only IsActivePerformanceTrackingVehicle notifies, so this update reaches the view
            // even after binding; without access the flag stays false.
            if (canAccessPerformanceTracking)
                IsActivePerformanceTrackingVehicle = await performanceTrackingService.VehicleHasPerformanceTrackedTires(Vehicle.Id);
        }

        private async Task DoDeleteVehicle()
        {
            // Maps the dialog's Yes and No to the localised Delete and Cancel labels.
            var buttonDictionary = new Dictionary<DialogResponse, string>
            {
                {DialogResponse.Yes, resourceLoader.GetString("Delete") },
                {DialogResponse.No, resourceLoader.GetString("Cancel") }
            };
            var response = await dialogManager.ShowMessageAsync(resourceLoader.GetString("VehicleWillDelete"), resourceLoader.GetString("DeleteVehicleAppBarButton"), DialogButton.YesNo, buttonDictionary);

            // Any response other than Yes leaves the vehicle untouched.
            if (response.Response == DialogResponse.Yes)
            {
                try
                {
                    dialogManager.ShowBusyIndicator(null, resourceLoader.GetString("Loading"), true);

                    await vehicleService.DeleteVehicleAddedDuringYardCheck(Vehicle);

                    // The callback runs only after the service call succeeds; a thrown error skips
                    // it and is logged with no extra properties.
                    onDelete?.Invoke(this);
                }
                catch (Exception e)
                {
                    analyticsService.TrackError(e, null);
                }
                finally
                {
                    // The busy indicator is hidden whether or not the deletion succeeded.
                    dialogManager.HideBusyIndicator();
                }
            }
        }
    }
}
