/*
 * Downloads server data into local storage for three cases: one fleet, master data plus the
 * current user's settings, or master and fleet data in bulk. Single-fleet sync runs its downloads
 * concurrently behind a five-slot semaphore. Master, user and test-instruction syncs run their
 * actions one after another through PerformActions and the sync action service. Loading messages
 * from the master and fleet services reach the inherited LoadingTextUpdated event, either
 * forwarded unchanged or merged into one pipe-separated status line, with handlers attached just
 * before a download and detached after it. After the bulk download, local fleets reached through
 * the user's favourites or fleet list are flagged as downloaded and their incremental sync times
 * are stamped.
 */
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Services
{/// <summary>
 /// Down Synchronisation services between online and local device. It holds the processes that handles downloading
 /// the fleets data.
 /// 
 /// DO NOT PUT NEW SYNC PROCESSES FOR FLEET HERE, ESPECIALLY HANDLING PLURALIZATIONS. YOU CAN ADD NEW METHODS FOR
 /// HANDLING ANOTHER PLURALIZATION TO EXISTING SERVICES (IF NO EXISTING ONE TO USE).
 /// 
 /// USE THE SyncFleet METHOD TO ADD EXTRA FUNCTION CALLS.
 /// </summary>
 /// <seealso cref="Belvabex.ToolboxTouch.Services.SyncableService" />
 /// <seealso cref="Belvabex.ToolboxTouch.Domain.Interfaces.Services.IDownSyncService" />
    public class DownSyncService : SyncableService, IDownSyncService
    {
        private readonly IResourceLoader resourceLoader;
        private readonly IFleetService fleetService;
        private readonly IUntrackedInspectionService untrackedInspectionService;
        private readonly IVehicleService vehicleService;
        /// <summary>
        /// Used only after the bulk download, to stamp per-fleet last download times for the
        /// Vehicle and Tread tables.
        /// </summary>
        private readonly IIncrementalSyncSqlLiteRepository incrementalSyncSqlLiteRepository;
        private readonly ITrackedTireService trackedTireService;
        private readonly IAccountService accountService;
        private readonly IMasterService masterService;
        private readonly ISyncActionService syncActionService;
        private readonly IUserFavouriteService userFavouriteService;
        private readonly ITirematicsService tirematicsService;
        private readonly ITestTrackedTireInspectionService testTrackedTireInspectionService;


        /// <summary>
        /// Passes the analytics service, a localized loading caption with the fallback "Loading
        /// Fleets", and the timer name FleetDownSyncTimer to the base class; the analytics service
        /// is not stored in this class.
        /// </summary>
        public DownSyncService(IResourceLoader resourceLoader, IFleetService fleetService, IUntrackedInspectionService untrackedInspectionService, IVehicleService vehicleService, ITrackedTireService trackedTireService, IAccountService accountService, IMasterService masterService, ISyncActionService syncActionService, IUserFavouriteService userFavouriteService, IIncrementalSyncSqlLiteRepository incrementalSyncSqlLiteRepository, ITirematicsService tirematicsService, ITestTrackedTireInspectionService testTrackedTireInspectionService, IAnalyticsService analyticsService) : base(analyticsService, resourceLoader.GetString("LoadingFleets", "Loading Fleets"), "FleetDownSyncTimer")
        {
            this.resourceLoader = resourceLoader;
            this.fleetService = fleetService;
            this.untrackedInspectionService = untrackedInspectionService;
            this.vehicleService = vehicleService;
            this.trackedTireService = trackedTireService;
            this.accountService = accountService;
            this.masterService = masterService;
            this.syncActionService = syncActionService;
            this.userFavouriteService = userFavouriteService;
            this.incrementalSyncSqlLiteRepository = incrementalSyncSqlLiteRepository;
            this.tirematicsService = tirematicsService;
            this.testTrackedTireInspectionService = testTrackedTireInspectionService;
        }

        /// <summary>
        /// Sync Fleet data, will download fleet and user associated data. This should be done when a user get specific fleet
        /// synced for the first time, this should not be done for master data.
        /// 
        /// THIS ARE THE TASKS PROCESSES PERFORMED WHEN SYNCING A SPECIFIC FLEET TO A USER
        /// 
        /// DO NOT PUT NEW SYNC PROCESSES HERE, ESPECIALLY HANDLING PLURALIZATIONS. YOU CAN ADD NEW METHODS FOR
        /// HANDLING ANOTHER PLURALIZATION TO EXISTING SERVICES (IF NO EXISTING ONE TO USE).
        /// </summary>
        /// <param name="fleetId">Fleet that needs full sync</param>
        /// <returns>Task object</returns>
        public async Task SyncFleet(int fleetId)
        {
            try
            {

                // All 29 download calls are made while this array is built, each for the given
                // fleet except the vehicle structures and user notification downloads, which take
                // no fleet id.
                Task[] actions = new[] {
                    fleetService.DownloadFleetPhotosAsync(fleetId),
                    fleetService.DownloadFleetAsync(fleetId),
                    fleetService.DownloadFleetAccountManagersAsync(fleetId),
                    fleetService.DownloadFleetPermissionSettingsbyFleetIdAsync(fleetId),
                    fleetService.DownloadFleetTargetRevenuesAsync(fleetId),
                    fleetService.DownloadDepotsAsync(fleetId),
                    fleetService.DownloadDepotPermissionsAsync(fleetId),
                    fleetService.DownloadFleetContactsAsync(fleetId),
                    fleetService.DownloadFleetNewTiresAsync(fleetId),
                    fleetService.DownloadFleetRetreadsAsync(fleetId),
                    fleetService.DownloadFleetTrackedTireStatusesByFleetIdAsync(fleetId),
                    fleetService.DownloadFleetVehicleTypesAsync(fleetId),
                    fleetService.DownloadFleetVehicleLayoutsAsync(fleetId),
                    fleetService.DownloadAllVehicleStructuresAsync(),
                    vehicleService.DownloadAllVehiclesByFleetIdAsync(fleetId),
                    vehicleService.DownloadFleetVehicleSizeGroupsAsync(fleetId),
                    vehicleService.DownloadAllFleetVehicleDefaultsAsync(fleetId),
                    vehicleService.DownloadAllFleetVehicleDefaultStandardsAsync(fleetId),
                    tirematicsService.DownloadFleetDepotSolutionsByFleetId(fleetId),
                    tirematicsService.DownloadTirematicsSensorsByFleetId(fleetId),
                    vehicleService.DownloadTirematicsSensorPositionMappingByFleetIdAsync(fleetId),
                    fleetService.DownloadFleetVisitsAsync(fleetId),
                    fleetService.DownloadUserProfileUserNotifyByUserId(),
                    trackedTireService.DownloadAllOdometerReadingAsync(fleetId),
                    untrackedInspectionService.DownloadRecentInspectionsInfoByFleetAsync(fleetId),
                    fleetService.DownloadPerformanceTrackingOdometerReadingsByFleet(fleetId),
                    fleetService.DownloadPerformanceTrackingTiresByFleet(fleetId),
                    fleetService.DownloadPerformanceTrackingInspectionsByFleet(fleetId),
                    fleetService.DownloadPerformanceTrackingHistoryByFleet(fleetId),
                };

                // The inherited totalTasks and tasksFinished are set from this array, 29 and 0,
                // before any wrapper is awaited.
                totalTasks = actions.Length;
                tasksFinished = 0;

                // At most five wrappers hold the semaphore at once; it is disposed when the try
                // block ends, after the refresh log is written.
                using var throttler = new SemaphoreSlim(initialCount: 5, maxCount: 5);

                // AnalyticDownloader wraps each task with the shared throttler; WhenAll completes
                // only when every wrapper has, and faults if any one of them does, sending control
                // to the catch.
                await Task.WhenAll(actions.Select(task => AnalyticDownloader(task, throttler)));

                // The refresh log is written only after every download finished without an
                // exception, so a log entry means this sync completed.
                await UpdateFleetRefreshLog(fleetId);
            }
            catch (Exception)
            {
                // On any failure the local fleet, if found, is flagged as not downloaded and
                // saved, so a partly synced fleet is not treated as complete; a null fleet skips
                // the save.
                var fleet = await fleetService.GetFleetByIdAsync(fleetId);
                if (fleet != null)
                {
                    fleet.HasDownloadedData = false;
                    await fleetService.SaveFleetLocallyAsync(fleet);
                }
                // Rethrowing keeps the original exception and stack trace, so callers still see
                // the failure after the flag is reset.
                throw;
            }
        }

        /// <summary>
        /// Master datas will download master data and current user data. Master data is not static, we need to add here
        /// so there are needed things that we need to sync
        /// </summary>
        /// <returns>Task object</returns>
        public async Task SyncMasterDatas(bool IsForSettingsPage = false)
        {
            // Master data finishes before user data starts; the flag only chooses which master
            // download runs.
            await SyncMasterData(IsForSettingsPage);
            await SyncUserData();
        }

        public async Task SyncMasterandTestInstructionsDatas()
        {
            // Steps run strictly in sequence: TTMS master data and role features, then user data,
            // then test instructions.
            await SyncTTMSMasterData();
            await SyncUserData();
            await SyncTestInstructionsData();

            // The initial download marker is set only after all three steps above return without
            // throwing; an exception leaves it unchanged.
            var masterinitialdow = await masterService.GetInitialMasterDataDownloadAsync();
            masterinitialdow.IsMasterDataDownloaded = true;
            await masterService.SaveInitialMasterDataDownload(masterinitialdow);


        }
        private async Task SyncTestInstructionsData()
        {
            // Each loading text has three pipe-separated parts: the LoadingFleets caption, a step
            // such as 10/13, and a caption for that step, for example
            // "<LoadingFleets>|11/13|<VehiclesInUse>".
            var loader = resourceLoader.GetString("LoadingFleets") + "|";
            // Actions run in array order, so the step shown rises from 10/13 to 13/13; several
            // actions share a name and a step text.
            var actions = new[] {
                new SyncAction("Companies", loader + "10/13|" + resourceLoader.GetString("LoadingFleets"), masterService.DownloadCompanies),
              new SyncAction("UsersByCompany", loader + "10/13|" + resourceLoader.GetString("LoadingFleets"), masterService.DownloadUsersByCompany),
              new SyncAction("AllFleetVehicleLayoutsAsync", loader + "11/13|" + resourceLoader.GetString("VehiclesInUse"), fleetService.DownloadAllFleetVehicleLayoutsAsync),
              new SyncAction("AllFleetVehicleTypes", loader + "11/13|" + resourceLoader.GetString("VehiclesInUse"), fleetService.DownloadAllFleetVehicleTypesAsync),
            new SyncAction("AllFleetVehicleSizeGroups", loader + "11/13|" + resourceLoader.GetString("VehiclesInUse"), vehicleService.DownloadAllFleetVehicleSizeGroups),
              new SyncAction("AllVehicleStructures", loader + "11/13|" + resourceLoader.GetString("VehiclesInUse"), fleetService.DownloadAllVehicleStructuresAsync),              
              new SyncAction("AllFleetVehicleDefaults", loader + "12/13|" + resourceLoader.GetString("MaintenancePolicies"), fleetService.DownloadAllFleetVehicleDefaultsAsync),
              new SyncAction("AllFleetVehicleDefaultStandards", loader + "12/13|" + resourceLoader.GetString("MaintenancePolicies"), fleetService.DownloadAllFleetVehicleDefaultStandardsAsync),
              new SyncAction("AllTirematicsSensorPositionMapping", loader + "12/13|" + resourceLoader.GetString("MaintenancePolicies"), fleetService.DownloadAllTirematicsSensorPositionMappingAsync),
                new SyncAction("TestInstruction", loader + "13/13|" + resourceLoader.GetString("TestInstruction"), () => { return accountService.DownloadUsersAllTestIinstructionsAsync(); }),
                new SyncAction("TestInstruction", loader + "13/13|" + resourceLoader.GetString("TestInstruction"), () => { return testTrackedTireInspectionService.DownloadAllCustomMeasurementTypes(); }),
                new SyncAction("TestInstruction", loader + "13/13|" + resourceLoader.GetString("TestInstruction"), () => { return testTrackedTireInspectionService.DownloadAllCustomMeasurementTypeLanguages(); }),
                new SyncAction("TestInstruction", loader + "13/13|" + resourceLoader.GetString("TestInstruction"), () => { return testTrackedTireInspectionService.DownloadAllTestInstructionCustomMeasurements(); }),
                new SyncAction("TestInstruction", loader + "13/13|" + resourceLoader.GetString("TestInstruction"), () => { return accountService.DownloadUsersAllTestIinstructionsAsync(); }),
                new SyncAction("TestInstruction", loader + "13/13|" + resourceLoader.GetString("TestInstruction"), () => {  return accountService.DownloadUsersAllTestIinstructionAssignedToAsync();})
            };
            // Each action is timed under the shared MasterAndFleetsDownSyncTimer description.
            await PerformActions("MasterAndFleetsDownSyncTimer", actions);
        }

        private async Task SyncUserData()
        {
            // The theme chosen below comes from this record, which is read before the preference
            // downloads run.
            var user = await accountService.GetUserAsync();

            // These actions are built without a loading text argument, so the message shown before
            // this call stays in place if their LoadingText is null or empty.
            await PerformActions("MasterAndFleetsDownSyncTimer",

                new SyncAction("UserProfileSizeCategoryModels", () => { return accountService.DownloadUserPreferences(); }),
                new SyncAction("UserProfileSizeCategoryModels", () => { return accountService.DownloadUserProfileSizeCategoryModels(); }),
                new SyncAction("UserFavourites", () => { return userFavouriteService.DownloadUserFavourites(); })
                );
            // ToUpper makes the match case-insensitive, so "dark" or "Dark" selects the dark
            // theme; a null AppTheme or any other value selects light.
            if (user.AppTheme?.ToUpper() == "DARK")
            {
                ApplicationHelper.SelectedTheme = ApplicationHelper.ApplicationTheme.Dark;
            }
            else
            {
                ApplicationHelper.SelectedTheme = ApplicationHelper.ApplicationTheme.Light;
            }
        }
        private async Task SyncMasterData(bool IsForSettingsPage)
        {

            SyncAction[] actions;
            // Outside the settings page the full master download runs, from the settings page its
            // settings-page variant runs; either way it is one action named AllMasters.
            if (!IsForSettingsPage)
            {
                actions = new[] {
                       new SyncAction("AllMasters", "Loading", masterService.DownloadAllMastersAsync),
                };
            }
            else
            {
                actions = new[] {
                       new SyncAction("AllMasters", "Loading", masterService.DownloadAllMastersForSettingsPageAsync)
                };
            }


            // The forwarder is attached only while the master download runs, so master loading
            // messages surface through this service's event during that window and not after.
            masterService.LoadingTextUpdated += OnMasterLoadingTextUpdated;
            await PerformActions("MasterAndFleetsDownSyncTimer", actions);
            masterService.LoadingTextUpdated -= OnMasterLoadingTextUpdated;
            // Once master data is in place, resources are reloaded for the current user's language
            // code.
            await resourceLoader.RefreshResourceData(accountService.CurrentUser.LanguageCode);
        }
        private async Task SyncTTMSMasterData()
        {
            var actions = new[] {
                new SyncAction("AllMasters", "Loading", masterService.DownloadAllMastersTTMSAsync),
                new SyncAction("RoleFeaturesOnline", resourceLoader.GetString("UserPermissionAndRoles"), accountService.DownloadRoleFeaturesOnlineAsync)
            };
            // As in SyncMasterData, master service messages are forwarded only while these two
            // actions run.
            masterService.LoadingTextUpdated += OnMasterLoadingTextUpdated;
            await PerformActions("MasterAndFleetsDownSyncTimer", actions);
            masterService.LoadingTextUpdated -= OnMasterLoadingTextUpdated;
            await resourceLoader.RefreshResourceData(accountService.CurrentUser.LanguageCode);
        }

        /// <summary>
        /// Relays the master service's message unchanged, keeping the original sender.
        /// </summary>
        private void OnMasterLoadingTextUpdated(object sender, string e)
        {
            LoadingTextUpdated?.Invoke(sender, e);
        }

        private async Task UpdateFleetRefreshLog(int fleetId)
        {
            // Records a FLEET module entry keyed by the fleet id, with LastDownload converted to
            // DateTime from the value Utility.GetUpdatedDateTime returns.
            await fleetService.UpdateRefreshData(new DataRefreshLog()
            {
                ModuleName = "FLEET",
                ModuleDescription = "DownloadedFleet",
                Id = fleetId,
                LastDownload = Convert.ToDateTime(Utility.GetUpdatedDateTime())
            });
        }

        /// <summary>
        /// Runs the actions one at a time in the given order, each awaited before the next starts.
        /// </summary>
        private async Task PerformActions(string timedActionDescription, params SyncAction[] actions)
        {
            foreach (var action in actions)
            {
                // An action with a null or empty loading text raises no event, leaving the last
                // shown message in place.
                if (!string.IsNullOrEmpty(action.LoadingText))
                {
                    LoadingTextUpdated?.Invoke(this, action.LoadingText);
                }
                // Whether a failing action stops the loop depends on TryTimedAsyncAction; only an
                // exception escaping it skips the remaining actions.
                await syncActionService.TryTimedAsyncAction(action, timedActionDescription);
            }
        }

        /// <summary>
        /// Keeps the latest master status and republishes the merged line, so one message shows
        /// both services' progress.
        /// </summary>
        private void OnMasterServiceStatusUpdate(object sender, string e)
        {
            masterDownloadStatus = e;
            LoadingTextUpdated?.Invoke(sender, combinedStatus);
        }
        /// <summary>
        /// Same as the master handler, but it fills the fleet part of the merged line.
        /// </summary>
        private void OnFleetServiceStatusUpdate(object sender, string e)
        {
            fleetDownloadStatus = e;
            LoadingTextUpdated?.Invoke(sender, combinedStatus);
        }

        /// <summary>
        /// Latest status text from each service; both start null and the handlers only replace
        /// them, never clear them.
        /// </summary>
        private string masterDownloadStatus;
        private string fleetDownloadStatus;
        private string dummyFleetDownloadStatus
        {
            get
            {
                // Interpolating the constants 0 and 26 gives fixed text such as "0/26 Loading
                // Fleets", shown until the fleet service reports.
                return $"{0}/{26} {resourceLoader.GetString("LoadingFleets", "Loading Fleets")}";
            }
        }
        /// <summary>
        /// Builds "Downloading Data | &lt;master&gt; | &lt;fleet&gt;"; for example, master status
        /// "Masters 2/5" with no fleet report yet gives "Downloading Data | Masters 2/5 | 0/26
        /// Loading Fleets", and a null master status leaves an empty segment between the pipes.
        /// </summary>
        private string combinedStatus
        {
            get
            {
                //NOTE: order here will impact the app behavior hence we should ensure fleet first!
                var result = $"{resourceLoader.GetString("DownloadingData", "Downloading Data")} | "
                 + $"{masterDownloadStatus} | "
                 + (fleetDownloadStatus ?? dummyFleetDownloadStatus);
                return result;
            }
        }

        public async Task DownloadMasterAndFleetData()
        {
            try
            {

                // Handlers are attached before the downloads start so no early status update is
                // missed; the finally block detaches them even when a download throws.
                masterService.LoadingTextUpdated += OnMasterServiceStatusUpdate;
                fleetService.LoadingTextUpdated += OnFleetServiceStatusUpdate;

                // Limit the number of tasks allowed to run concurrently to 5
                // to prevent SQLite timeout
                using var throttler = new SemaphoreSlim(initialCount: 5, maxCount: 5);

                // The 2 major long-running services: master data and fleet data
                // The sync of these 2 services must be done simultaneously, they will take a long time
                // running independently (about 30 seconds for the fleet).
                // Therefore _DO NOT DELAY_, make other 'blocking' (await) services overhead low!!!
                await Task.WhenAll(new[]{
                    masterService.DownloadAll(throttler),
                    fleetService.DownloadAll(throttler),
                    masterService.ProcessVehicleLayouts(throttler)
                });

            }
            finally
            {
                // Detaching here means a later run, which attaches again, does not get each
                // handler called twice.
                masterService.LoadingTextUpdated -= OnMasterServiceStatusUpdate;
                fleetService.LoadingTextUpdated -= OnFleetServiceStatusUpdate;
            }

            // Overhead from here should be low:
            await resourceLoader.RefreshResourceData(accountService.CurrentUser.LanguageCode);

            //update incremental records for newly downloaded fleets...
            await fleetService.UpdateIncrementalSyncRecords();

            // Favourites decide which fleets get both table times stamped; a favourite names
            // either a fleet directly or a depot whose fleet is used.
            var userFavourites = await userFavouriteService.GetAllUserFavourites(accountService.CurrentUser);

            foreach (var userFavourite in userFavourites)
            {
                Fleet fleet = null;
                // Component holds the enum's numeric value as text from ToString("D"); the cast to
                // int and back leaves the value unchanged, so a favourite matches only when
                // Component equals that number string.
                if (userFavourite.Component == ((CodeNamespaceValues)((int)CodeNamespaceValues.Fleet)).ToString("D"))
                {
                    // we load the fleet via GetFleetByIdAsync instead of DownloadFleetAsync
                    // because the set of fleets downloaded is changing everytime and we may get a
                    // fleet that is not yet downloaded since the view sorts the list of fleets differently
                    fleet = await fleetService.GetFleetByIdAsync(userFavourite.Value);
                }
                else if (userFavourite.Component == ((CodeNamespaceValues)((int)CodeNamespaceValues.DepotAssign)).ToString("D"))
                {
                    // For a depot favourite, Value is a depot id; an unknown depot leaves fleet
                    // null and the favourite is skipped.
                    var depot = await fleetService.GetDepotAsync(userFavourite.Value);

                    if (depot != null)
                    {
                        fleet = await fleetService.GetFleetByIdAsync(depot.FleetId);
                    }
                }

                // Fleets already flagged are skipped, so a fleet named by two favourites is
                // flagged and stamped only once.
                if (fleet != null
                    && !fleet.HasDownloadedData)
                {
                    fleet.HasDownloadedData = true;
                    await fleetService.SaveFleetLocallyAsync(fleet);

                    // Favourite fleets get last download times stamped for both the Vehicle and
                    // Tread tables.
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(
                            fleet.Id,
                            Constants.GetTableName(Constants.TableName.Vehicle)
                        );
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(
                            fleet.Id,
                            Constants.GetTableName(Constants.TableName.Tread)
                        );
                }
            }

            // A null list ends the method here, after the favourites have already been processed.
            var myFleets = await fleetService.GetMyFleetsAsync(accountService.CurrentUser.UserName);
            if (myFleets == null)
            {
                return;
            }
            // ToList takes a snapshot first; every listed fleet is flagged and saved whether or
            // not it was flagged before, and only its Vehicle table time is stamped.
            foreach (var f in myFleets.ToList())
            {
                f.HasDownloadedData = true;
                await fleetService.SaveFleetLocallyAsync(f);
                await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(
                        f.Id,
                        Constants.GetTableName(Constants.TableName.Vehicle)
                    );
            }
        }
    }
}
