/*
 * Saves the view model's fleet vehicle type through the fleet service and turns the result, or any
 * exception, into a dialog for the user. ExecuteAsync refreshes the date string, loads or creates
 * the fleet layout for the given id, strips Size objects, then calls AddOrUpdateFleetVehicleType.
 * Out-of-sync results and success hand control to callbacks that must be registered with the
 * chained OnConcurrentUpdate and OnSuccessfulSave before ExecuteAsync runs. Caught failures only
 * set flags; their dialogs run after finally has cleared IsLoading.
 */
using Belvabex.Common.App.Core.Dialogs;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Navigation;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Exceptions;

namespace Belvabex.Common.App.Core.ViewModels
{
    public class FleetVehicleDetailsSaveLogic
    {
        private readonly FleetVehicleDetailsPageViewModel viewModel;
        private readonly IFleetService fleetService;
        private readonly IResourceLoader resourceLoader;
        private readonly IDialogManager dialogManager;
        private readonly IAnalyticsService analyticsService;
        private readonly IAccountService accountService;
        private readonly IVehicleService vehicleService;
        private readonly IPlatformService platformService;
        private readonly IMvxNavigationService navigationService;
        /// <summary>
        /// Optional; runs after either out-of-sync dialog, and a null value simply skips it.
        /// </summary>
        private Func<Task> onConcurrentUpdate;
        /// <summary>
        /// Optional; runs only when the service returns a non-null vehicle type with no sync
        /// status.
        /// </summary>
        private Func<Task> onSuccessfulSave;

        public FleetVehicleDetailsSaveLogic(FleetVehicleDetailsPageViewModel viewModel, FleetVehicleServicesContainer container)
        {
            this.viewModel = viewModel;
            this.fleetService = container.FleetService;
            this.resourceLoader = container.ResourceLoader;
            this.dialogManager = container.DialogManager;
            this.analyticsService = container.AnalyticsService;
            this.accountService = container.AccountService;
            this.vehicleService = container.VehicleService;
            this.platformService = container.PlatformService;
            this.navigationService = container.NavigationService;
        }

        /// <summary>
        /// Returns this so both callbacks can be set in one chain; a second call replaces the
        /// earlier action.
        /// </summary>
        public FleetVehicleDetailsSaveLogic OnConcurrentUpdate(Func<Task> action)
        {
            this.onConcurrentUpdate = action;
            return this;
        }

        public FleetVehicleDetailsSaveLogic OnSuccessfulSave(Func<Task> action)
        {
            this.onSuccessfulSave = action;
            return this;
        }

        public async Task ExecuteAsync(int layoutId)
        {
            // Exactly one catch block can run, so at most one of these flags ends up true.
            bool sizesOutOfSync = false;
            bool accessIssue = false;
            bool proxyIssue = false;
            bool networkIssue = false;
            bool saveIssue = false;
            try
            {
                // The string form is recomputed from LastUpdateDateTime so the saved record
                // carries the current value.
                viewModel.FleetVehicleType.LastUpdateDateString = viewModel.FleetVehicleType.LastUpdateDateTime.ToDateString();

                // Must come before the save so FleetVehicleLayout is set, either from the service
                // or newly built.
                await EnrichFleetVehicleLayout(layoutId);
                // Size objects are detached before the save and reattached afterwards only for
                // unsaved results, duplicate, proxy, network or other unrecognised failures.
                new FleetVehicleTypeFleetSizeGroupSizeRemover(viewModel.FleetVehicleType).Execute();

                var (status, fleetVehicleType) = await fleetService.AddOrUpdateFleetVehicleType(viewModel.FleetVehicleType);

                if (status == SaveError.SaveStatus.FleetOutOfSync)
                {
                    // Loading is cleared before the dialog appears; finally clears it again, which
                    // has no further effect.
                    viewModel.IsLoading = false;
                    await new OkDialog(dialogManager, resourceLoader, "FleetOutOfSync").ExecuteAsync();
                    if (onConcurrentUpdate != null)
                        await onConcurrentUpdate();
                }
                else if (status == SaveError.SaveStatus.FleetAssignedLayoutOutOfSync)
                {
                    // Fresh layouts and size groups are fetched, when online, before the user is
                    // told they were updated.
                    await UpdateFleetVehicleLayout();
                    viewModel.IsLoading = false;
                    await new OkDialog(dialogManager, resourceLoader, "FleetVehicleOutOfSyncSizeGroupsUpdated").ExecuteAsync();
                    if (onConcurrentUpdate != null)
                        await onConcurrentUpdate();
                }
                else if (fleetVehicleType != null)
                {
                    await UpdateFleetVehicleLayout();
                    if (onSuccessfulSave != null)
                        await onSuccessfulSave();
                }
                else
                {
                    // A null result with no sync status means nothing was saved, so sizes come
                    // back and the layout name goes in as the second message argument.
                    new FleetVehicleTypeFleetSizeGroupSizeAddition(viewModel.FleetVehicleType, viewModel.Sizes).Execute();
                    await dialogManager.ShowMessageAsync(resourceLoader.GetString("SaveError"), viewModel.FleetVehicleType.VehicleLayoutName);
                }
            }
            catch (DuplicateRecordException ex)
            {
                sizesOutOfSync = true;
                analyticsService.TrackError(ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                accessIssue = true;
                analyticsService.TrackError(ex);
            }
            catch (HttpRequestException ex)
            {
                // Classified by message text: "407" means proxy, "404" means network, otherwise an
                // inner message equal to the exact phrase means network; any other case sets no
                // flag, so no dialog follows and sizes stay detached.
                if (ex.Message.Contains("407"))
                {
                    proxyIssue = true;
                }
                else if (ex.Message.Contains("404"))
                {
                    networkIssue = true;
                }
                else
                {
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException.Message == "Unable to connect to the remote server")
                            networkIssue = true;
                    }
                }
                analyticsService.TrackError(ex);
            }
            catch (Exception ex)
            {
                // Any other exception is matched on message fragments; unmatched ones are shown
                // as a save error.
                if (ex.Message.Contains("connection with the server could not be established"))
                    networkIssue = true;
                else if (ex.Message.Contains("Unable to resolve host"))
                    networkIssue = true;
                else
                    saveIssue = true;
                analyticsService.TrackError(ex);
            }
            finally
            {
                viewModel.IsLoading = false;
            }

            // Access failures are left out here, so sizes are not reattached before logout.
            if (sizesOutOfSync || proxyIssue || networkIssue || saveIssue)
            {
                new FleetVehicleTypeFleetSizeGroupSizeAddition(viewModel.FleetVehicleType, viewModel.Sizes).Execute();
            }

            // The else-if chain shows only one dialog, matching the single flag that can be set.
            if (sizesOutOfSync)
            {
                await new OkDialog(dialogManager, resourceLoader, "DuplicateRecordError").ExecuteAsync();
            }
            else if (accessIssue)
            {
                await dialogManager.ShowMessageAsync(resourceLoader.GetString("UnauthorizedAccess"), resourceLoader.GetString("Warning"));
                // Logout runs only after the warning message call has completed.
                await accountService.Logout();
            }
            else if (proxyIssue)
            {
                // The proxy and network texts are literal English, not loaded resources.
                await dialogManager.ShowMessageAsync("Proxy Authentication Required", resourceLoader.GetString("Warning"));
            }
            else if (networkIssue)
            {
                await dialogManager.ShowMessageAsync("Connection with the server could not be established", resourceLoader.GetString("Warning"));
            }
            else if (saveIssue)
            {
                await dialogManager.ShowMessageAsync(resourceLoader.GetString("SaveError"), viewModel.FleetVehicleType.VehicleLayoutName);
            }
        }

        /// <summary>
        /// Asks the service for the fleet's layout matching layoutId; a null reply leads to a
        /// local, unsaved layout instead.
        /// </summary>
        private async Task EnrichFleetVehicleLayout(int layoutId)
        {
            viewModel.FleetVehicleType.FleetVehicleLayout = await fleetService.GetFleetVehicleLayoutByVehicleLayout(viewModel.FleetVehicleType.FleetId, layoutId);

            if (viewModel.FleetVehicleType.FleetVehicleLayout == null)
            {
                CreateNewFleetVehicleLayout(layoutId);
            }
        }

        private void CreateNewFleetVehicleLayout(int layoutId)
        {
            // Only the layout id and fleet id are set; the other members keep their defaults.
            viewModel.FleetVehicleType.FleetVehicleLayout = new FleetVehicleLayout()
            {
                VehicleLayoutId = layoutId,
                FleetId = viewModel.FleetVehicleType.FleetId
            };
        }

        /// <summary>
        /// When there is no network connection, the refresh is skipped without any message.
        /// </summary>
        private async Task UpdateFleetVehicleLayout()
        {
            var connected = await platformService.IsConnectedToNetwork();

            if (connected)
            {
                // Layouts are downloaded before size groups, both for the same fleet id.
                await fleetService.DownloadFleetVehicleLayoutsAsync(viewModel.FleetVehicleType.FleetId);
                await vehicleService.DownloadFleetVehicleSizeGroupsAsync(viewModel.FleetVehicleType.FleetId);
            }
        }

    }
}
