/*
 * Drives the inspection detail for a tire that has no performance tracking yet: the detail stays
 * editable, tracking is shown, and one command starts tracking. Running the command builds start
 * data on the inspection the first time, then opens the tracking page with it and stores whatever
 * the page returns back on the inspection. The inspection's tracking status changes only when the
 * returned tire carries a new-tire or retread id. Because the data lives on the shared inspection
 * cell, a later run passes the earlier result back to the page rather than starting over.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Command.YardCheck;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Args;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.InspectionDetail.States
{
    internal class NotRegisteredPerformanceTrackingState : BaseNonReadOnlyState, IInspectionDetailState
    {
        private readonly InspectionDetailCellViewModel inspection;
        private readonly IMasterService masterService;
        private readonly IMvxNavigationService navigationService;

        public NotRegisteredPerformanceTrackingState
        (
            InspectionDetailCellViewModel inspection,
            IMasterService masterService,
            IMvxNavigationService navigationService,
            BaseNonReadOnlyStateCommands baseNonReadOnlyStateCommands
        )
            : base(baseNonReadOnlyStateCommands)
        {
            // The command is created before the fields are assigned, but it only reads them when
            // executed, after the constructor has finished.
            DoPerformanceTrackingCommand = new YardCheckTrackedMvxAsyncCommand(PerformanceTrackingCommand);
            this.inspection = inspection;
            this.masterService = masterService;
            this.navigationService = navigationService;
        }

        public IMvxAsyncCommand DoPerformanceTrackingCommand { get; }

        public bool ShouldShowPerformanceTracking => true;
        public bool IsReadonly => false;
        public bool HasIncreasedPerformanceTrackingTreadDepth => false;

        private async Task PerformanceTrackingCommand()
        {
            // Start data is built only on the first run, so edits returned by an earlier visit to
            // the page survive a second visit.
            if (inspection.PerformanceTrackingData == null)
            {
                await InitializePerformanceTrackingData();
                inspection.PerformanceTrackingData.TrackingTire.IndividualVehicleId = inspection.AxleDetail.IndividualVehicleId;
                // The initializer does not set the mounting position, so it is filled in here from
                // the inspection.
                inspection.PerformanceTrackingData.TrackingTire.MountingPositionCode = inspection.MountingPosition.MountingPositionCode;
                // Picks the first size whose name exactly equals the permitted size label; with no
                // match, PermittedTireSize keeps the value set by
                // DefaultStartPerformanceTrackingData.
                Size foundSize = (await masterService
                        .GetSizesByCurrentUser())
                        .FirstOrDefault(paramSize => paramSize.Name == inspection.PermittedTireSizeLabel);
                if (foundSize != null)
                {
                    inspection.PerformanceTrackingData.PermittedTireSize = foundSize;
                }
            }

            // The page's result replaces the stored data outright and can be null, which
            // IsValidPerformanceTrackingSelection checks before any member is read.
            inspection.PerformanceTrackingData = await navigationService
                .Navigate<PerformanceTrackingPageViewModel, StartPerformanceTrackingData, StartPerformanceTrackingData>(
                inspection.PerformanceTrackingData
            );

            // If no tire was chosen, the previous status is left unchanged.
            if (IsValidPerformanceTrackingSelection())
            {
                inspection.PerformanceTrackingStatus = GetUnsavedStatusFromTrackedTire(inspection.PerformanceTrackingData.TrackingTire);
            }
        }

        private PerformanceTrackingStatus GetUnsavedStatusFromTrackedTire(PerformanceTrackingTire performanceTrackingTire)
        {
            if (IsCompletePerformanceTrackRegistration(performanceTrackingTire))
            {
                return PerformanceTrackingStatus.StartedRegistrationComplete;
            }

            return PerformanceTrackingStatus.StartedRegistration;
        }

        /// <summary>
        /// All three conditions must hold, for example a tread depth with a reading that has no
        /// date gives StartedRegistration; the reading is null-checked before its date is read.
        /// </summary>
        private bool IsCompletePerformanceTrackRegistration(PerformanceTrackingTire performanceTrackingTire)
        {
            return
                performanceTrackingTire.FitmentPerformanceTrackingOdometerReading != null
                && performanceTrackingTire.FitmentTreadDepth.HasValue
                && performanceTrackingTire.FitmentPerformanceTrackingOdometerReading.OdometerDate.HasValue;
        }

        /// <summary>
        /// A selection counts when either id is positive; both zero means no tire was picked on the
        /// page.
        /// </summary>
        private bool IsValidPerformanceTrackingSelection()
        {
            return
                inspection.PerformanceTrackingData != null
                && (inspection.PerformanceTrackingData.TrackingTire.FleetNewTireId > 0
                || inspection.PerformanceTrackingData.TrackingTire.FleetRetreadId > 0);
        }

        /// <summary>
        /// Replaces any existing data with defaults, and awaits the fleet id from the parent view
        /// model before copying vehicle, tread depth and odometer values from the inspection.
        /// </summary>
        private async Task InitializePerformanceTrackingData()
        {
            inspection.PerformanceTrackingData = new DefaultStartPerformanceTrackingData();
            inspection.PerformanceTrackingData.FleetId = await inspection.ParentViewModel.GetFleetId();
            inspection.PerformanceTrackingData.VehicleId = inspection.AxleDetail.IndividualVehicleId;
            inspection.PerformanceTrackingData.TreadDepth = inspection.TreadDepth;
            inspection.PerformanceTrackingData.CurrentOdometerReading = inspection.CurrentOdometer;
            inspection.PerformanceTrackingData.TrackingTire.IndividualVehicleId = inspection.AxleDetail.IndividualVehicleId;
        }
    }
}
