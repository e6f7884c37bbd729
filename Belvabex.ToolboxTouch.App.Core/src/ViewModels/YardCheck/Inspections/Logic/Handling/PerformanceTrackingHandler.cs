/*
 * Decides, when a yard check opens, whether its inspection cells should show performance tracking,
 * and supplies the matching save logic. CheckForPerformanceTracking loads today's odometer reading
 * for the vehicle. Without a reading, it may ask the user to enter one; with a reading, it sets up
 * every cell. Setting up a cell asks the service for that position's tracking status and moves the
 * cell into the active or not-registered state. The odometer reading held here is shared state: it
 * is copied into each cell and decides whether GetYardCheckSaveLogic wraps the save logic in the
 * tracking decorator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core.Command.YardCheck;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.Logic.Save;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.Logic.Save.Interface;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Args;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.PerformanceTracking;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using MvvmCross.Navigation;
using static Belvabex.Common.App.Core.Utilities.DialogResponse;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.Logic.Handling
{
    public class PerformanceTrackingHandler
    {
        private readonly IPerformanceTrackingService performanceTrackingService;
        private readonly IResourceLoader resourceLoader;
        private readonly IDialogManager dialogManager;
        private readonly IMvxNavigationService navigationService;
        private readonly YardCheckInspectionViewModel viewModel;
        /// <summary>
        /// Called each time it is used, so every call sees the current set of inspection cells.
        /// </summary>
        private readonly Func<IEnumerable<InspectionDetailCellViewModel>> allInspections;
        private IYardCheckSaveLogic saveLogic;
        private PerformanceTrackingOdometerReading currentOdometerReading;

        public PerformanceTrackingHandler(
            IPerformanceTrackingService performanceTrackingService,
            IResourceLoader resourceLoader,
            IDialogManager dialogManager,
            IMvxNavigationService navigationService,
            YardCheckInspectionViewModel viewModel,
            Func<IEnumerable<InspectionDetailCellViewModel>> allInspections,
            IYardCheckSaveLogic saveLogic)
        {
            this.performanceTrackingService = performanceTrackingService;
            this.resourceLoader = resourceLoader;
            this.dialogManager = dialogManager;
            this.navigationService = navigationService;
            this.viewModel = viewModel;
            this.allInspections = allInspections;
            this.saveLogic = saveLogic;
        }

        public async Task CheckForPerformanceTracking()
        {
            // Without access nothing is loaded and currentOdometerReading stays null, so
            // GetYardCheckSaveLogic returns the plain save logic.
            if (!viewModel.CanAccessPerformanceTracking)
                return;

            currentOdometerReading = await performanceTrackingService.GetOdometerForTodayOrDefault(viewModel.Vehicle.Id);

            // Prompting is considered only when there is no reading for today and every detail
            // still has Id 0. The dialog appears only if the vehicle has tracked tires, and only
            // Ok opens the odometer page. With no reading and a detail whose Id is not 0, nothing
            // further happens.
            if (ShouldPromptForOdometerReading())
            {
                var vehicleHasPerformanceTrackedTires =
                    await performanceTrackingService.VehicleHasPerformanceTrackedTires(viewModel.Vehicle.Id);

                if (vehicleHasPerformanceTrackedTires)
                {
                    var dialogResult = await GetPerformanceTrackOptInDialogResult();

                    if (dialogResult.Response == Ok)
                        await TakePerformanceTrackingOdometerReading();
                }
            }
            else if (currentOdometerReading != null)
                await SetInspectionToUsePerformanceTracking();
        }

        public async Task TakePerformanceTrackingOdometerReading()
        {
            // The page gets the current reading, which may be null. A cancelled page returns null
            // and leaves the current reading as it is.
            var reading = await navigationService
                                           .Navigate<PerformanceTrackingOdometerCreationViewModel, PerformanceTrackingOdometerCreationNavigationArgs, PerformanceTrackingOdometerReading>(new PerformanceTrackingOdometerCreationNavigationArgs(viewModel.Vehicle.Id, currentOdometerReading));

            if (reading != null)
            {
                currentOdometerReading = reading;
                await SetInspectionToUsePerformanceTracking();
            }
        }

        /// <summary>
        /// Example: after a reading has been loaded or entered, this returns a new decorator around
        /// saveLogic. Before that, or after a cancelled odometer page with no earlier reading, it
        /// returns saveLogic itself.
        /// </summary>
        public IYardCheckSaveLogic GetYardCheckSaveLogic() =>
            currentOdometerReading != null ? new PerformanceTrackingSaveDecorator(saveLogic, performanceTrackingService, dialogManager, resourceLoader) : saveLogic;

        bool ShouldPromptForOdometerReading() => currentOdometerReading == null &&
                                                 allInspections().All(x => x.InspectionDetail.Id == 0);

        async Task<DialogResult> GetPerformanceTrackOptInDialogResult() =>
            await dialogManager.ShowMessageAsync(resourceLoader.GetString("ActiveTrackedWheelPosition"), "",
                DialogButton.OkCancel, new Dictionary<DialogResponse, string>
                {
                    { Cancel, resourceLoader.GetString("Skip") },
                    { Ok, resourceLoader.GetString("Update") }
                });

        /// <summary>
        /// All cells' status requests start at once and are awaited together, so cells may finish
        /// in any order, and a failure in any request faults the combined task.
        /// </summary>
        async Task UpdateAllInspectionsToShowPerformanceTracking() =>
            await Task.WhenAll(allInspections().Select(SetPerformanceTrackingStatus));

        async Task SetInspectionToUsePerformanceTracking()
        {
            await UpdateAllInspectionsToShowPerformanceTracking();
            // Set only after every cell has been updated.
            viewModel.HasPerformanceTrackingOdometerReading = true;
        }


        async Task SetPerformanceTrackingStatus(InspectionDetailCellViewModel cellViewModel)
        {
            var result = await performanceTrackingService.GetPerformanceTrackingStatus(viewModel.Vehicle.Id, cellViewModel.MountingPosition.MountingPositionCode);
            cellViewModel.PerformanceTrackingStatus = result.Status;
            cellViewModel.PerformanceTrackingLastInspectionRTD = result.LastInspectionRTD;
            // Each cell gets the same reading object; the save decorator later reads it from the
            // first cell.
            cellViewModel.CurrentOdometer = currentOdometerReading;

            // Any started status gets fresh tracking data holding the service's tire. This must
            // come before the state change, because the active state reads TrackingTire.Id.
            if (result.Status != PerformanceTrackingStatus.NotStarted)
            {
                await cellViewModel.InitializePerformanceTrackingData();
                cellViewModel.PerformanceTrackingData.TrackingTire = result.Tire;
            }

            // Statuses other than NotStarted and the two StartedFitment ones leave the current state as it
            // is.
            if (result.Status == PerformanceTrackingStatus.NotStarted)
                cellViewModel.SetNotRegisteredPerformanceTrackingState();
            else if (result.Status == PerformanceTrackingStatus.StartedFitmentComplete || result.Status == PerformanceTrackingStatus.StartedFitmentIncomplete)
                cellViewModel.SetActivePerformanceTrackingState();
        }
    }
}
