/*
 * Loads everything a tracked-tire inspection needs for one vehicle. LoadEverythingAsync fetches
 * the user's country preference, the vehicle, its fleet, depot, policies and layout in sequence,
 * then builds the Tirematics downloader. It then ensures an odometer reading for today exists,
 * loads sensor data and selects a starting mounting position. IsLoading is raised for the whole
 * run and cleared in a finally block, and any exception is only reported to analytics.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.Visibility;
using MvvmCross.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tirematics;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Interfaces;
using Xamarin.Essentials;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public partial class TrackerInspectionViewModel : BaseViewModel,
        IMvxViewModel<TrackerInspectionNavigationArgs>,
        IMismatchInspection,
        IVehicleLayoutChooserViewModel,
        IHasValveCap
    {
        /// <summary>
        /// Acts only when no reading is selected yet: it takes the newest stored reading, asks the
        /// user to create one if that reading is not from today, and closes this view model if none
        /// results.
        /// </summary>
        private async Task EvaluateOdometerReadingsAsync()
        {
            // update odometer reading for third scenario
            // note: the check if there's odometer reading is already called in LoadEverything
            if (SelectedOdometerReading == null)
            {
                var odometerReadingList = await _masterService.GetOdometerReadingByIndividualVehicleIdAsync(_individualVehicleId);
                // An empty list gives null here, so the date below is null and never equals today,
                // which forces the creation screen.
                var mostRecentOdometerReading = odometerReadingList.OrderByDescending(x => x.DateTime).FirstOrDefault();
                var mostRecentOdometerReadingDate = mostRecentOdometerReading?.DateTime.Date;
                var currentDate = DateTime.Today; 
                if (mostRecentOdometerReadingDate != currentDate) // no odometer reading for the day
                {
                    // Loading is dropped while the odometer creation screen is shown and raised
                    // again once it returns.
                    IsLoading = false;
                    mostRecentOdometerReading =
                        await navigationService
                        .Navigate<OdometerCreationViewModel, OdometerNavigationArgs, OdometerReading>(OdometerNavigationArgs
                        .ForCreate(_individualVehicleId));

                    if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                    {
                        await Task.Delay(1000);
                    }
                    IsLoading = true;
                }
                
                // only set odometer reading if it's not null
                if (mostRecentOdometerReading != null)
                {
                    // Example: the newest stored reading is from yesterday and the user saves a
                    // new one, so the returned reading is used here; if the user returns nothing,
                    // the else branch runs instead.
                    SelectedOdometerReading = mostRecentOdometerReading;
                    
                    // since this is somewhat linked to odometer (re)creation, let's do this here
                    //    Autofilling NA last position is needed for 2 things:
                    //  * to immediately disable flip-top button (because the 'new' position is invalid and won't be rejected on a flip-top action)
                    //  * We need a position set to know the valve cap for the position
                    PopulateInaccessibleValveForMountedTire();

                    // Computed only after the reading and the valve-position autofill, so the
                    // initial note reflects them.
                    NotesNewNoteContent = GetInitialNoteContent();
                }
                else
                {
                    IsLoading = false;
                    // Without a reading the inspection cannot continue, so this view model is
                    // closed.
                    await navigationService.Close(this);
                }
            }
        }

        private async Task LoadEverythingAsync()
        {
            try
            {
                IsLoading = true;
                // A null country leaves the preferred description null.
                _preferredMountingPositionDesc = (await _accountService.GetUserCountryAsync())?.PreferredMountingPositionDesc;

                SelectedVehicle = await _vehicleService.GetVehicleAsync(_individualVehicleId);
                var fleet = await _fleetService.GetFleetByDepotAsync(SelectedVehicle.DepotId);
                // With no fleet found, _fleetId keeps its prior value and is still used for the
                // status and sensor lookups below.
                if (fleet != null)
                    _fleetId = fleet.Id;

                var tireStatuses = await _fleetService.GetTrackedTireStatusesByFleetIdAsync(_fleetId);
                // Two statuses, identified only by their numeric values, are excluded from the
                // choosable list.
                TireStatuses = tireStatuses.Where(t => t != (TrackedTireStatus)38 && t != (TrackedTireStatus)48).ToList();

                DamageGroups = await _masterService.GetDamageGroupsAsync(null);

                SelectedDepot = await _fleetService.GetDepotAsync(SelectedVehicle.DepotId);

                Standards = await _maintenancePolicyService.GetStandardsByVehicle(SelectedVehicle);
                VehicleDefaults = await _maintenancePolicyService.GetDefaultsByVehicle(SelectedVehicle);

                // The layout is drawn before its positions and axles are fetched, and
                // RefreshVehicleGraphicColors runs only after all three are in place.
                await VehicleLayoutViewModel.RedrawLayoutAsync(SelectedVehicle.VehicleLayoutId);
                VehicleLayoutMountingPositions = await _masterService.GetVehicleLayoutMountingPositionsAsync(SelectedVehicle.VehicleLayoutId);

                // if NO spare tires allowed, then remove from this list
                if (fleet?.AllowSpareTracking != true)
                    VehicleLayoutMountingPositions = VehicleLayoutMountingPositions
                        .Where(vlmp => !vlmp.IsSpareTire).ToList();

                VehicleLayoutAxles = await _masterService.GetVehicleLayoutAxlesAsync(SelectedVehicle.VehicleLayoutId);

                // Created here because it needs SelectedVehicle, which is only known after the
                // vehicle fetch above.
                tirematicsDownloader = new TirematicsDownloader(tirematicsService, analyticsService,
            dialogManager, _vehicleService, _platformService, ResourceLoader, SelectedVehicle, Module.Inspection);

                await RefreshVehicleGraphicColors();

                // The odometer step runs before the sensor download, so a closed inspection still
                // proceeds through the remaining steps.
                await EvaluateOdometerReadingsAsync();
                await tirematicsDownloader.DownloadTirematicsSensorData();

                await TirematicsSensorGeneralViewModel.LoadInstockTirematicsSensors(_fleetId);

                // A mounting position passed in the navigation arguments takes priority over the
                // user's starting side and tyre direction.
                if (!string.IsNullOrEmpty(requestedMountingPositionCodeNavigationArg))
                {
                    await SelectMountingPosition(requestedMountingPositionCodeNavigationArg);
                }
                else
                {
                    var currentUser = _accountService.CurrentUser;

                    await SelectMountingPosition(GetFirstMountingPositionCode(
                        (StartingSide)currentUser.StartingSide,
                        (TyreDirection)currentUser.TyreDirection));
                }
            }
            catch (Exception ex)
            {
                // Any failure skips the remaining steps and is only tracked, not rethrown, so the
                // caller sees a normal completion.
                analyticsService.TrackError(ex);
            }
            finally
            {
                // Cleared on both success and failure so the loading indicator never stays on.
                IsLoading = false;
            }
        }
    }
}
