/*
 * Coordinates a fleet resync for a tracker view model. When local data is unsynced, the user is
 * first sent to the sync page. The fleet is then down-synced and tracked tires refreshed, while
 * the view model shows loading state and progress text from the down-sync service. Failures are
 * logged and reported as a connection message, and a FleetRefreshedMessage is published
 * afterwards. A snackbar offers the same resync when sensor position mappings have changed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Services
{
    public class TrackerService : ITrackerService
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IDownSyncService downSyncService;
        private readonly IResourceLoader resourceLoader;
        private readonly IAnalyticsService analyticsService;
        private readonly IDialogManager dialogManager;
        private readonly IMvxMessenger messenger;
        private readonly ITirematicsService tirematicsService;
        private readonly IAlertMessageService alertMessageService;
        private readonly IUpSyncService upSyncService;
        private readonly ITrackedTireService trackedTireService;
        /// <summary>
        /// Set at the start of each sync so the loading-text handler knows which view model to
        /// update; a later call replaces it.
        /// </summary>
        private BaseViewModel TrackerViewModel;
        public TrackerService(IMvxNavigationService navigationService,
                              IDownSyncService downSyncService,
                              IResourceLoader resourceLoader,
                              IAnalyticsService analyticsService,
                              IDialogManager dialogManager,
                              IMvxMessenger messenger,
                              ITirematicsService tirematicsService,
                              IAlertMessageService alertMessageService,
                              IUpSyncService upSyncService,
                              ITrackedTireService trackedTireService)
        {
            this.navigationService = navigationService;
            this.downSyncService = downSyncService;
            this.resourceLoader = resourceLoader;
            this.analyticsService = analyticsService;
            this.dialogManager = dialogManager;
            this.messenger = messenger;
            this.tirematicsService = tirematicsService;
            this.alertMessageService = alertMessageService;
            this.upSyncService = upSyncService;
            this.trackedTireService = trackedTireService;
        }

        public async Task SyncAndDownloadFleet<T>(T viewModel, int fleetId) where T : BaseViewModel
        {
            try
            {
                TrackerViewModel = viewModel;

                var hasUnsyncDataAsync = await upSyncService.CheckForUnsyncDataAsync();

                if (hasUnsyncDataAsync)
                {
                    await navigationService.Navigate<SyncPageViewModel, bool, bool>(true);

                    if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                    {
                        await Task.Delay(1000);// wait little bit for showing loading up sync message
                    }
                }
                // Loading state is set only after any up-sync navigation, and the finally block
                // clears it whether the down-sync succeeds or throws.
                TrackerViewModel.IsSyncLoading = true;
                // The handler is attached only for this sync and detached in the finally block, so
                // progress text raised outside this call does not reach the view model.
                downSyncService.LoadingTextUpdated += OnDownSyncLoadingTextUpdated;
                await downSyncService.SyncFleet(fleetId);
                await trackedTireService.RefreshTrackedTireModelAsync(fleetId);
            }
            catch (Exception exception)
            {
                analyticsService.TrackError(exception);
                // Any exception in the sync steps, including the unsynced-data check and the
                // tracked-tire refresh, is shown to the user as a connection requirement.
                await dialogManager.ShowMessageAsync(resourceLoader.GetString("InternetConnetionRequired"), null);
            }
            finally
            {
                downSyncService.LoadingTextUpdated -= OnDownSyncLoadingTextUpdated;
                TrackerViewModel.IsSyncLoading = false;
            }
            // Runs after the finally block, so the refresh message is published even when the sync
            // failed and was reported, unless showing that dialog throws.
            messenger.Publish(new FleetRefreshedMessage(this, fleetId));
        }

        /// <summary>
        /// Shows the prompt only when the tirematics service reports updated sensor position
        /// mappings. Choosing Sync runs the full SyncAndDownloadFleet with the same view model and
        /// fleet id, and X dismisses it with no action.
        /// </summary>
        public async Task DisplaySensorSyncMessageIfNeeded<T>(T viewModel, int fleetId) where T : BaseViewModel
        {
            var sensorPositionMappings = await tirematicsService.GetUpdatedTirematicsSensorPositionMappings();
            if (sensorPositionMappings.Any())
            {
                alertMessageService.ShowDualActionSnackbar(resourceLoader.GetString("SyncToUpdateSensorPositions"), null,
                    new DialogCommand("Sync", async () => await SyncAndDownloadFleet(viewModel, fleetId)),
                    new DialogCommand("X", () => { }));
            }
        }

        private void OnDownSyncLoadingTextUpdated(object sender, string e)
        {
            TrackerViewModel.SyncLoadingText = e;
        }

        public void HideSensorSyncMessageSnackbar()
        {
            alertMessageService.HideSnackbar();
        }
    }
}
