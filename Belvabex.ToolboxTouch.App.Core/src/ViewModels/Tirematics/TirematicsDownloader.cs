/*
 * Fetches tire-sensor data for one vehicle from the network, allowing 20 seconds per request. Both
 * public methods first check that the vehicle is tirematics-equipped, has a depot and that the
 * device is online, and they return early otherwise. Each then races the service call against a
 * delay; on a timeout it records an analytics event tagged with the calling module and the vehicle
 * Id. The sensor download also drives the shared busy indicator and error dialogs, while the task
 * download only returns its result or null.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Constants;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Tirematics
{
    public class TirematicsDownloader
    {
        private readonly ITirematicsService tirematicsService;
        private readonly IAnalyticsService analyticsService;
        private readonly IDialogManager dialogManager;
        private readonly IVehicleService vehicleService;
        private readonly IPlatformService platformService;
        private readonly IResourceLoader resourceLoader;
        private readonly Vehicle vehicle;
        /// <summary>
        /// Used only as the prefix of the timeout event name in LogTirematicsEvent.
        /// </summary>
        private readonly Module callerModule;

        public TirematicsDownloader(ITirematicsService tirematicsService, IAnalyticsService analyticsService,
            IDialogManager dialogManager, IVehicleService vehicleService, IPlatformService platformService,
            IResourceLoader resourceLoader, Vehicle vehicle, Module caller)
        {
            this.tirematicsService = tirematicsService;
            this.analyticsService = analyticsService;
            this.dialogManager = dialogManager;
            this.vehicleService = vehicleService;
            this.platformService = platformService;
            this.resourceLoader = resourceLoader;
            this.vehicle = vehicle;
            callerModule = caller;
        }

        public async Task DownloadTirematicsSensorData()
        {
            if (await IsMissingTirematicsRequirements())
                return;

            try
            {
                dialogManager.SetBusyIndicatorMessage(resourceLoader.GetString("LoadingPressures"));

                // The download runs only when the service reports that no sync-up is required.
                // When one is required, nothing is fetched and control goes straight to the
                // finally block.
                if (!await tirematicsService.IsTirematicsSensorMappingSyncUpRequired(vehicle.Id))
                {
                    var downloadTask = vehicleService.DownloadLatestTirematicsSensorPositionMappingsAsync(vehicle.DepotId.Value, vehicle.Id);
                    var delayTask = Task.Delay(TimeSpan.FromSeconds(20));

                    // Task.WhenAny returns whichever task ends first. If the 20-second delay wins,
                    // the download is not cancelled, and its later result or exception is not
                    // observed here.
                    if (await Task.WhenAny(downloadTask, delayTask) == downloadTask)
                    {
                        // Awaiting the finished task rethrows any fault it ended with, so download
                        // errors reach the catch blocks below.
                        await downloadTask;
                    }
                    else
                    {
                        dialogManager.HideBusyIndicator();
                        await dialogManager.ShowMessageAsync(resourceLoader.GetString("InternetRequiredCheckConnection"), resourceLoader.GetString("SyncTimedOut"));
                        LogTirematicsEvent();
                    }
                }
            }
            catch (VehicleNotExistInTirematicsException e)
            {
                dialogManager.HideBusyIndicator();
                await dialogManager.ShowMessageAsync(resourceLoader.GetString("UnableLoadSensorDataContactSupport"), string.Empty);
                analyticsService.TrackError(e);
            }
            catch (Exception e)
            {
                analyticsService.TrackError(e);
            }
            finally
            {
                // Runs on every exit from the try block and puts the busy text back to the generic
                // loading message; it does not hide the indicator.
                dialogManager.SetBusyIndicatorMessage(resourceLoader.GetString("Loading"));
            }
        }

        public async Task<TirematicsTaskDetail> DownloadTirematicsTaskData()
        {
            if (await IsMissingTirematicsRequirements())
                return null;
            else
            {
                // DepotId.Value cannot throw here, because IsMissingTirematicsRequirements returns
                // false only when DepotId has a value.
                var downloadTask = tirematicsService.GetTirematicsTaskDetail(vehicle.DepotId.Value, vehicle.Id);
                var delayTask = Task.Delay(TimeSpan.FromSeconds(20));

                if (await Task.WhenAny(downloadTask, delayTask) == downloadTask)
                {
                    return await downloadTask;
                }
                else
                {
                    LogTirematicsEvent();
                }
            }
            // Reached only after a timeout. A missing requirement returns null earlier, so callers
            // get null in both cases.
            return null;
        }

        private void LogTirematicsEvent()
        {
            analyticsService.TrackEvent($"{callerModule} - Tirematics sensor sync timeout", new Dictionary<string, string>{
                                                { "Id", vehicle.Id.ToString() }
                                            });
        }

        /// <summary>
        /// Returns true when the vehicle is not tirematics-equipped, has no depot, or the device is
        /// offline. The network check is skipped when either vehicle check already fails.
        /// </summary>
        private async Task<bool> IsMissingTirematicsRequirements()
        {
            var ret = vehicle.IsTirematicsEquipped && vehicle.DepotId.HasValue;
            if (ret)
            {
                ret = await platformService.IsConnectedToNetwork();
            }
            return !ret;
        }
    }
}
