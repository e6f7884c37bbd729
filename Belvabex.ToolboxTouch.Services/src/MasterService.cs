/*
 * Keeps the device's local SQLite copies of reference data in step with the server, and reads
 * those copies back for the rest of the app. Each download method fetches one kind of record
 * through an HTTP repository and writes it through a SQLite repository. The many Get methods query
 * those stored rows, mostly by the current user's language code, company, user id or a record id.
 * Downloads come in three batches. DownloadAll starts one list of delegates concurrently through
 * the base class's AnalyticDownloader under a shared throttler. DownloadAllMastersAsync and
 * DownloadAllMastersTTMSAsync run SyncAction lists one at a time and record each finished step in
 * the stored InitialMasterDownload entry, so an unfinished first download can resume; many tables
 * sync incrementally with a per-table last-download stamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Comparer;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Version = Belvabex.ToolboxTouch.Domain.Model.Version;

namespace Belvabex.ToolboxTouch.Services
{
    /// <summary>
    /// Derives from SyncableService, which receives the analytics service, a localized loading
    /// title and the timer name. The tasksFinished and totalTasks counters, the LoadingTextUpdated
    /// event, UpdateLoadingMessage and AnalyticDownloader used below all come from that base.
    /// </summary>
    public class MasterService : SyncableService, IMasterService
    {
        /// <summary>
        /// Local store for most master tables; nearly every Get method in this class is a direct
        /// pass-through to it.
        /// </summary>
        private readonly IMasterSqlLiteRepository masterSqlLiteRepository;
        /// <summary>
        /// HTTP source for most master tables; its results are written to masterSqlLiteRepository
        /// by the download methods.
        /// </summary>
        private readonly IMasterHttpRepository masterRepository;
        /// <summary>
        /// Used in this class only by the two vehicle-type-to-layout mapping downloads, together
        /// with fleetSqlLiteRepository.
        /// </summary>
        private readonly IFleetHttpRepository fleetHttpRepository;
        private readonly IFleetSqlLiteRepository fleetSqlLiteRepository;
        private readonly IPlatformService platformService;
        /// <summary>
        /// Holds one last-download stamp per table, keyed by Constants.GetTableName; the
        /// incremental downloads read it before asking the server and write it after a successful
        /// save.
        /// </summary>
        private readonly IIncrementalSyncSqlLiteRepository incrementalSyncSqlLiteRepository;
        /// <summary>
        /// Supplies CurrentUser, whose LanguageCode, CompanyId and UserId feed many downloads and
        /// queries, and also provides several delegates in the DownloadAll list.
        /// </summary>
        private readonly IAccountService accountService;
        private readonly IResourceLoader resourceLoader;
        /// <summary>
        /// Runs each SyncAction of the sequential master lists under the
        /// "MasterAndFleetsDownSyncTimer" name, the same name handed to the base constructor.
        /// </summary>
        private readonly ISyncActionService timedActionService;
        private readonly IAnalyticsService analyticsService;
        /// <summary>
        /// Stores translation rows (ResourceData) separately from the other master tables.
        /// </summary>
        private readonly IResourceSqlLiteRepository resourceSqlLiteRepository;
        private readonly ITirematicsService tirematicsService;
        private readonly IUserFavouriteService userFavouriteService;

        /// <summary>
        /// The base call uses the resourceLoader parameter because the fields are not assigned yet
        /// when the base constructor runs; the lookup for "LoadingMasters" is given "Loading
        /// Masters" as its second argument. All dependencies are used later without null checks, so
        /// each must be supplied.
        /// </summary>
        public MasterService(
            IMasterSqlLiteRepository masterSqlLiteRepository,
            IMasterHttpRepository masterRepository,
            IPlatformService platformService,
            IIncrementalSyncSqlLiteRepository incrementalSyncSqlLiteRepository,
            IAccountService accountService,
            IResourceLoader resourceLoader,
            ISyncActionService timedActionService,
            IAnalyticsService analyticsService,
            IFleetHttpRepository fleetHttpRepository,
            IFleetSqlLiteRepository fleetSqlLiteRepository,
            IResourceSqlLiteRepository resourceSqlLiteRepository,
            ITirematicsService tirematicsService,
            IUserFavouriteService userFavoriteService)
                : base(analyticsService, resourceLoader.GetString("LoadingMasters", "Loading Masters"), "MasterAndFleetsDownSyncTimer")
        {
            this.masterSqlLiteRepository = masterSqlLiteRepository;
            this.masterRepository = masterRepository;
            this.platformService = platformService;
            this.incrementalSyncSqlLiteRepository = incrementalSyncSqlLiteRepository;
            this.accountService = accountService;
            this.resourceLoader = resourceLoader;
            this.timedActionService = timedActionService;
            this.analyticsService = analyticsService;
            this.fleetHttpRepository = fleetHttpRepository;
            this.fleetSqlLiteRepository = fleetSqlLiteRepository;
            this.resourceSqlLiteRepository = resourceSqlLiteRepository;
            this.tirematicsService = tirematicsService;
            userFavouriteService = userFavoriteService;
        }

        /// <summary>
        /// Starts every download in the list through AnalyticDownloader, passing the caller's
        /// throttler, and waits for all of them. Unlike the sequential master lists, this list has
        /// no VehicleLayouts entry, adds companies, user preferences, profile size categories and
        /// favourites, and does no InitialMasterDownload bookkeeping, so nothing here lets a later
        /// call skip steps that already finished.
        /// </summary>
        public async Task DownloadAll(SemaphoreSlim throttler)
        {
            // Reset so the progress count of an earlier call does not carry into this batch.
            tasksFinished = 0;

            // Method groups are bound when the list is built, so accountService, tirematicsService
            // and userFavouriteService must be non-null here; no download runs until
            // AnalyticDownloader invokes its entry.
            var tasks = new List<Func<Task>>
            {
                DownloadResourceDatas,
                DownloadLanguagesAsync,
                DownloadVehicleTypesAsync,
                DownloadVehicleTypeNewVehicleLayoutMapping,
                DownloadVehicleTypeNewVehicleLayoutMappingWithGroup,
                DownloadVehicleTypesNewAsync,
                DownloadVehicleLayoutAxleAsync,
                DownloadVehicleLayoutMountingPositionAsync,
                DownloadVehicleManufacturers,
                DownloadVehicleManufacturerCategories,
                DownloadModels,
                DownloadDamagesAsync,
                DownloadDamageCategories,
                DownloadBillingTypesAsync,
                DownloadOperatingSegmentsAsync,
                DownloadTransportTypesAsync,
                DownloadPurchasingRoutesAsync,
                DownloadInfluenceLevelsAsync,
                tirematicsService.DownloadTirematicsSolutionsAsync,
                tirematicsService.DownloadTirematicsSolutionDevicesAsync,
                DownloadSizesAsync,
                DownloadSizeCategoryAsync,
                DownloadTRACodeAsync,
                DownloadNewTireBrandsAsync,
                DownloadNewTirePatternsAsync,
                DownLoadNewTirePatternGroupsByCompany,
                DownloadNewTirePatternsCategoryAsync,
                DownLoadNewTirePatternGroupPatternsByCompany,
                DownloadNewTireProductsAsync,
                DownloadNewTireProductCompanyItemsAsync,
                DownloadRetreadBrandsAsync,
                DownLoadRetreadPatternGroupsByCompany,
                DownLoadRetreadPatternGroupPatternByCompany,
                DownloadRetreadPatternsAsync,
                DownloadRetreadPatternsCategoryAsync,
                DownloadRetreadProductsAsync,
                DownloadCountries,
                DownloadCurrencies,
                DownloadUsersByCompany,
                DownloadCodeNamespaces,
                DownloadCodeNamespaceValues,
                DownloadAllScannerCodeAsync,
                DownloadCompanies,
                accountService.DownloadRoleFeaturesOnlineAsync,
                accountService.DownloadUserPreferences,
                accountService.DownloadUserProfileSizeCategoryModels,
                userFavouriteService.DownloadUserFavourites,
            };

            // Read before any callback can remove entries, so it holds the full batch size; with
            // this list totalTasks becomes 47.
            totalTasks = tasks.Count;
            UpdateLoadingMessage();

            // Select is lazy. Each enumeration of tasksWrapped, including each WhenAll below,
            // calls AnalyticDownloader again for every entry.
            // It enumerates a copy of tasks: the callbacks below remove finished entries from tasks
            // on other threads while WhenAll is still enumerating.
            var tasksWrapped = tasks.ToList().Select(async task =>
            {
                await AnalyticDownloader(task, throttler,
                                         () =>
                                         {
                                             // Runs when AnalyticDownloader invokes the callback.
                                             // It removes the finished delegate from tasks.
                                             tasks.Remove(task);
                                         });
            });

            // The first WhenAll's exception is caught and only sets this flag, so a failure in the
            // first pass never reaches the caller directly.
            var hasFailed = false;
            try
            {
                await Task.WhenAll(tasksWrapped);
            }
            catch
            {
                hasFailed = true;
            }

            if (hasFailed)
            {
                // This second WhenAll has no catch, so an exception from this pass propagates out
                // of DownloadAll.
                await Task.WhenAll(tasksWrapped);
            }
        }

        /// <summary>
        /// Entry point for the full sequential master download; 17 becomes the denominator of every
        /// step label, so the vehicle-type group shows "2/17|".
        /// </summary>
        public async Task DownloadAllMastersAsync()
        {
            var stepCount = 17;
            await DownloadAllMastersAsync(stepCount);
        }

        /// <summary>
        /// Runs the same action list with denominator 9, which equals the highest step number used
        /// in that list, so labels read "1/9|" through "9/9|".
        /// </summary>
        public async Task DownloadAllMastersForSettingsPageAsync()
        {
            var stepCount = 9;
            await DownloadAllMastersAsync(stepCount);
        }

        /// <summary>
        /// Runs each SyncAction in list order, awaiting one before starting the next, so the two
        /// translation actions always run before the rest. For every action it re-reads the
        /// InitialMasterDownload record, decides whether to skip, posts a progress message, runs
        /// the work through TryTimedAsyncAction and, while the initial download is not yet marked
        /// complete, appends the action's name to the stored comma-separated list. That stored list
        /// is what lets an interrupted first run continue where it stopped instead of starting
        /// over.
        /// </summary>
        private async Task DownloadAllMastersAsync(int stepCount)
        {
            //Where we perform fetching and updating of masters.
            string loadingMessage = $"{resourceLoader.GetString("LoadingMasters")}|";
            // Each SyncAction pairs a name (the value compared against the stored record list), a
            // step label, a resource key for the step's text and the download to run. Several
            // actions share one label, so the visible step only advances when a new group starts.
            List<SyncAction> syncActions = new List<SyncAction>
            {
                new SyncAction("ResourceData", $"1/{stepCount}|", "Translations", async () => await DownloadResourceDatas()),
                new SyncAction("Languages", $"1/{stepCount}|", "Translations", async () => await DownloadLanguagesAsync()),
                new SyncAction("VehicleTypes", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleTypesAsync()),
                new SyncAction("VehicleTypeNewVehicleLayoutMapping", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleTypeNewVehicleLayoutMapping()),
                new SyncAction("VehicleTypeNewVehicleLayoutMappingWithGroup", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleTypeNewVehicleLayoutMappingWithGroup()),
                new SyncAction("VehicleTypesNew", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleTypesNewAsync()),
                new SyncAction("VehicleLayouts", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleLayoutsAsync()),
                new SyncAction("VehicleLayoutAxle", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleLayoutAxleAsync()),
                new SyncAction("VehicleLayoutMountingPosition", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleLayoutMountingPositionAsync()),
                new SyncAction("VehicleManufacturers", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleManufacturers()),
                new SyncAction("VehicleManufacturerCategories", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleManufacturerCategories()),
                new SyncAction("Models", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadModels()),
                new SyncAction("Damages", $"3/{stepCount}|", "TireConditions", async () => await DownloadDamagesAsync()),
                new SyncAction("DamageCategories", $"3/{stepCount}|", "TireConditions", async () => await DownloadDamageCategories()),
                new SyncAction("BillingTypes", $"4/{stepCount}|", "Others", async () => await DownloadBillingTypesAsync()),
                new SyncAction("OperatingSegments", $"4/{stepCount}|", "Others", async () => await DownloadOperatingSegmentsAsync()),
                new SyncAction("TransportTypes", $"4/{stepCount}|", "Others", async () => await DownloadTransportTypesAsync()),
                new SyncAction("PurchasingRoutes", $"4/{stepCount}|", "Others", async () => await DownloadPurchasingRoutesAsync()),
                new SyncAction("InfluenceLevels", $"4/{stepCount}|", "Others", async () => await DownloadInfluenceLevelsAsync()),
                new SyncAction("TirematicsSolutions", $"4/{stepCount}|", "Others", async () => await tirematicsService.DownloadTirematicsSolutionsAsync()),
                new SyncAction("TirematicsSolutionDevices", $"4/{stepCount}|", "Others", async () => await tirematicsService.DownloadTirematicsSolutionDevicesAsync()),
                new SyncAction("Sizes", $"5/{stepCount}|", "Sizes", async () => await DownloadSizesAsync()),
                new SyncAction("SizeCategory", $"5/{stepCount}|", "Sizes", async () => await DownloadSizeCategoryAsync()),
                new SyncAction("TRACode", $"6/{stepCount}|", "NewTireProducts", async () => await DownloadTRACodeAsync()),
                new SyncAction("NewTireBrands", $"6/{stepCount}|", "NewTireProducts", async () => await DownloadNewTireBrandsAsync()),
                new SyncAction("NewTirePatterns", $"6/{stepCount}|", "NewTireProducts", async () => await DownloadNewTirePatternsAsync()),
                new SyncAction("NewTirePatternGroups", $"6/{stepCount}|", "NewTireProducts", async () => await DownLoadNewTirePatternGroupsByCompany()),
                new SyncAction("NewTirePatternsCategory", $"6/{stepCount}|", "NewTireProducts", async () => await DownloadNewTirePatternsCategoryAsync()),
                new SyncAction("NewTirePatternGroupPatterns", $"6/{stepCount}|", "NewTireProducts", async () => await DownLoadNewTirePatternGroupPatternsByCompany()),
                new SyncAction("NewTireProducts", $"6/{stepCount}|", "NewTireProducts", async () => await DownloadNewTireProductsAsync()),
                new SyncAction("NewTireProductCompanyItems", $"6/{stepCount}|", "NewTireProducts", async () => await DownloadNewTireProductCompanyItemsAsync()),
                new SyncAction("RetreadBrands", $"7/{stepCount}|", "RetreadProducts", async () => await DownloadRetreadBrandsAsync()),
                new SyncAction("RetreadPatternGroupsByCompany", $"7/{stepCount}|", "RetreadProducts", async () => await DownLoadRetreadPatternGroupsByCompany()),
                new SyncAction("RetreadPatternGroupPatternByCompany", $"7/{stepCount}|", "RetreadProducts", async () => await DownLoadRetreadPatternGroupPatternByCompany()),
                new SyncAction("RetreadPatterns", $"7/{stepCount}|", "RetreadProducts", async () => await DownloadRetreadPatternsAsync()),
                new SyncAction("RetreadPatternsCategory", $"7/{stepCount}|", "RetreadProducts", async () => await DownloadRetreadPatternsCategoryAsync()),
                new SyncAction("RetreadProducts", $"7/{stepCount}|", "RetreadProducts", async () => await DownloadRetreadProductsAsync()),
                new SyncAction("Countries", $"8/{stepCount}|", "Geographies", async () => await DownloadCountries()),
                new SyncAction("Currencies", $"8/{stepCount}|", "Geographies", async () => await DownloadCurrencies()),
                new SyncAction("UsersByCompany", $"9/{stepCount}|", "UserPermissionAndRoles", async () => await DownloadUsersByCompany()),
                new SyncAction("CodeNamespaces", $"9/{stepCount}|", "UserPermissionAndRoles", async () => await DownloadCodeNamespaces()),
                new SyncAction("CodeNamespaceValues", $"9/{stepCount}|", "UserPermissionAndRoles", async () => await DownloadCodeNamespaceValues()),
                new SyncAction("RoleFeatures", $"9/{stepCount}|", "UserPermissionAndRoles", async () => await accountService.DownloadRoleFeaturesOnlineAsync()),
                new SyncAction("ScannerCodes", $"9/{stepCount}|", "UserPermissionAndRoles", async () => await DownloadAllScannerCodeAsync())
            };

            foreach (SyncAction syncAction in syncActions)
            {
                // Re-read on every pass because the previous pass may have saved a longer record
                // list; a copy taken before the loop would miss those additions and the next save
                // would drop them.
                var metaData = await GetInitialMasterDataDownloadAsync();

                // Empty entries are dropped, so a blank MasterRecordList gives an empty list;
                // metaData and its MasterRecordList must both be non-null for this line to work.
                List<string> masterRecordList = metaData.MasterRecordList.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                var isMasterAlreadyCached = metaData.IsMasterDataDownloaded;
                var isAlreadySynced = masterRecordList.Contains(syncAction.Description);
                // An action is skipped only when the initial download is unfinished and its name
                // is already recorded. Example: IsMasterDataDownloaded false and MasterRecordList
                // "ResourceData,Languages" skips those two and runs "VehicleTypes"; once
                // IsMasterDataDownloaded is true every action runs on every call.
                var shouldDownload = !(!metaData.IsMasterDataDownloaded && isAlreadySynced);

                //Handllling Loading Messages
                if (shouldDownload)
                {
                    // Actions with an empty name post no message but still run below.
                    if (!string.IsNullOrEmpty(syncAction.Description))
                    {
                        // Step label plus looked-up group text, for example "2/17|" followed by
                        // the text for "VehicleTypes".
                        var content = $"{syncAction.LoadingText}{resourceLoader.GetString(syncAction.ResouceKey)}";
                        // Text carrying RESOURCE_FAILURE_PREFIX is never posted as it stands.
                        if (!content.Contains(resourceLoader.RESOURCE_FAILURE_PREFIX))
                        {
                            LoadingTextUpdated?.Invoke(this, $"{loadingMessage}{content}");
                        }
                        else if (syncAction.Description.Contains("ResourceData") || syncAction.Description.Contains("Languages"))
                        {
                            if (content.Contains(resourceLoader.RESOURCE_FAILURE_PREFIX))
                            {
                                LoadingTextUpdated?.Invoke(this, $"{loadingMessage}1/17 | Translations");
                            }
                        }
                    }

                    // If this call throws, the loop ends before the name is recorded, so the
                    // action and everything after it run again on the next call.
                    await timedActionService.TryTimedAsyncAction(syncAction, "MasterAndFleetsDownSyncTimer");

                    //Saving initial metadata DB table to store master record sync status.
                    if (!isMasterAlreadyCached)
                    {
                        // No duplicate can reach this line: in this state an already-listed name
                        // makes shouldDownload false and the whole block is skipped.
                        masterRecordList.Add(syncAction.Description);

                        // Rebuilds the comma-joined text, the same result as string.Join(","); for
                        // example ["ResourceData"] plus "Languages" gives
                        // "ResourceData,Languages".
                        string masterRecordString = string.Empty;
                        foreach (var item in masterRecordList)
                        {
                            if (!string.IsNullOrEmpty(masterRecordString))
                            {
                                masterRecordString = string.Concat(masterRecordString, ",", item);
                            }
                            else
                            {
                                masterRecordString = item;
                            }
                        }
                        metaData.MasterRecordList = masterRecordString;
                        // Saved after every action rather than once at the end, so a failure
                        // mid-run still leaves a record of every step that already finished.
                        await SaveInitialMasterDataDownload(metaData);
                    }
                }
            }
        }

        /// <summary>
        /// Same skip, message and recording loop as DownloadAllMastersAsync(int), over a shorter
        /// list. It uses DownloadDamagesForTTMSAsync in place of the damage and damage-category
        /// downloads, and leaves out manufacturers, models, tirematics, TRA codes and scanner
        /// codes. Both methods use names such as "Damages" and read the same InitialMasterDownload
        /// record, so a name recorded by either counts as done for both during an unfinished
        /// initial download.
        /// </summary>
        private async Task DownloadAllMastersTTMSAsync(int stepCount)
        {
            //Where we perform fetching and updating of masters.
            string loadingMessage = $"{resourceLoader.GetString("LoadingMasters")}|";
            // Step labels here still run from 1 to 9; with the 13 passed by
            // DownloadAllMastersTTMSAsync() they read "1/13|" to "9/13|".
            List<SyncAction> syncActions = new List<SyncAction>
            {
                //Translations
                new SyncAction("ResourceData", $"1/{stepCount}|", "Translations", async () => await DownloadResourceDatas()),
                new SyncAction("Languages", $"1/{stepCount}|", "Translations", async () => await DownloadLanguagesAsync()),

                //VehicleTypes
                new SyncAction("VehicleTypes", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleTypesAsync()),
                new SyncAction("VehicleTypeNewVehicleLayoutMapping", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleTypeNewVehicleLayoutMapping()),
                new SyncAction("VehicleTypeNewVehicleLayoutMappingWithGroup", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleTypeNewVehicleLayoutMappingWithGroup()),
                new SyncAction("VehicleTypesNew", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleTypesNewAsync()),
                new SyncAction("VehicleLayouts", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleLayoutsAsync()),
                new SyncAction("VehicleLayoutAxle", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleLayoutAxleAsync()),
                new SyncAction("VehicleLayoutMountingPosition", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleLayoutMountingPositionAsync()),
                new SyncAction("VehicleManufacturerCategories", $"2/{stepCount}|", "VehicleTypes", async () => await DownloadVehicleManufacturerCategories()),

                //TireConditions
                new SyncAction("Damages", $"3/{stepCount}|", "TireConditions", async () => await DownloadDamagesForTTMSAsync()),

                //HomePage Generic data
                new SyncAction("BillingTypes", $"4/{stepCount}|", "Others", async () => await DownloadBillingTypesAsync()),
                new SyncAction("OperatingSegments", $"4/{stepCount}|", "Others", async () => await DownloadOperatingSegmentsAsync()),
                new SyncAction("TransportTypes", $"4/{stepCount}|", "Others", async () => await DownloadTransportTypesAsync()),
                new SyncAction("PurchasingRoutes", $"4/{stepCount}|", "Others", async () => await DownloadPurchasingRoutesAsync()),
                new SyncAction("InfluenceLevels", $"4/{stepCount}|", "Others", async () => await DownloadInfluenceLevelsAsync()),

                //Sizes
                new SyncAction("Sizes", $"5/{stepCount}|", "Sizes", async () => await DownloadSizesAsync()),
                new SyncAction("SizeCategory", $"5/{stepCount}|", "Sizes", async () => await DownloadSizeCategoryAsync()),

                //New Tire Products
                new SyncAction("NewTireBrands", $"6/{stepCount}|", "NewTireProducts", async () => await DownloadNewTireBrandsAsync()),
                new SyncAction("NewTirePatterns", $"6/{stepCount}|", "NewTireProducts", async () => await DownloadNewTirePatternsAsync()),
                new SyncAction("NewTirePatternGroups", $"6/{stepCount}|", "NewTireProducts", async () => await DownLoadNewTirePatternGroupsByCompany()),
                new SyncAction("NewTirePatternsCategory", $"6/{stepCount}|", "NewTireProducts", async () => await DownloadNewTirePatternsCategoryAsync()),
                new SyncAction("NewTirePatternGroupPatterns", $"6/{stepCount}|", "NewTireProducts", async () => await DownLoadNewTirePatternGroupPatternsByCompany()),
                new SyncAction("NewTireProducts", $"6/{stepCount}|", "NewTireProducts", async () => await DownloadNewTireProductsAsync()),
                new SyncAction("NewTireProductCompanyItems", $"6/{stepCount}|", "NewTireProducts", async () => await DownloadNewTireProductCompanyItemsAsync()),

                //Retread Tire Products
                new SyncAction("RetreadBrands", $"7/{stepCount}|", "RetreadProducts", async () => await DownloadRetreadBrandsAsync()),
                new SyncAction("RetreadPatternGroupsByCompany", $"7/{stepCount}|", "RetreadProducts", async () => await DownLoadRetreadPatternGroupsByCompany()),
                new SyncAction("RetreadPatternGroupPatternByCompany", $"7/{stepCount}|", "RetreadProducts", async () => await DownLoadRetreadPatternGroupPatternByCompany()),
                new SyncAction("RetreadPatterns", $"7/{stepCount}|", "RetreadProducts", async () => await DownloadRetreadPatternsAsync()),
                new SyncAction("RetreadPatternsCategory", $"7/{stepCount}|", "RetreadProducts", async () => await DownloadRetreadPatternsCategoryAsync()),
                new SyncAction("RetreadProducts", $"7/{stepCount}|", "RetreadProducts", async () => await DownloadRetreadProductsAsync()),

                //Geographies
                new SyncAction("Countries", $"8/{stepCount}|", "Geographies", async () => await DownloadCountries()),
                new SyncAction("Currencies", $"8/{stepCount}|", "Geographies", async () => await DownloadCurrencies()),

                //UserPermissionAndRoles
                new SyncAction("UsersByCompany", $"9/{stepCount}|", "UserPermissionAndRoles", async () => await DownloadUsersByCompany()),
                new SyncAction("CodeNamespaces", $"9/{stepCount}|", "UserPermissionAndRoles", async () => await DownloadCodeNamespaces()),
                new SyncAction("CodeNamespaceValues", $"9/{stepCount}|", "UserPermissionAndRoles", async () => await DownloadCodeNamespaceValues()),
                new SyncAction("RoleFeatures", $"9/{stepCount}|", "UserPermissionAndRoles", async () => await accountService.DownloadRoleFeaturesOnlineAsync())
            };

            foreach (SyncAction syncAction in syncActions)
            {
                var metaData = await GetInitialMasterDataDownloadAsync();

                // Same parsing as the full list; metaData and MasterRecordList must be non-null.
                List<string> masterRecordList = metaData.MasterRecordList.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                var isMasterAlreadyCached = metaData.IsMasterDataDownloaded;
                var isAlreadySynced = masterRecordList.Contains(syncAction.Description);
                var shouldDownload = !(!metaData.IsMasterDataDownloaded && isAlreadySynced);

                //Handllling Loading Messages
                if (shouldDownload)
                {
                    if (!string.IsNullOrEmpty(syncAction.Description))
                    {
                        var content = $"{syncAction.LoadingText}{resourceLoader.GetString(syncAction.ResouceKey)}";
                        if (!content.Contains(resourceLoader.RESOURCE_FAILURE_PREFIX))
                        {
                            LoadingTextUpdated?.Invoke(this, $"{loadingMessage}{content}");
                        }
                        else if (syncAction.Description.Contains("ResourceData") || syncAction.Description.Contains("Languages"))
                        {
                            if (content.Contains(resourceLoader.RESOURCE_FAILURE_PREFIX))
                            {
                                LoadingTextUpdated?.Invoke(this, $"{loadingMessage}1/17 | Translations");
                            }
                        }
                    }

                    // As in the full list, a throw here ends the loop before this action's name is
                    // recorded.
                    await timedActionService.TryTimedAsyncAction(syncAction, "MasterAndFleetsDownSyncTimer");

                    //Saving initial metadata DB table to store master record sync status.
                    if (!isMasterAlreadyCached)
                    {
                        masterRecordList.Add(syncAction.Description);

                        string masterRecordString = string.Empty;
                        foreach (var item in masterRecordList)
                        {
                            if (!string.IsNullOrEmpty(masterRecordString))
                            {
                                masterRecordString = string.Concat(masterRecordString, ",", item);
                            }
                            else
                            {
                                masterRecordString = item;
                            }
                        }
                        metaData.MasterRecordList = masterRecordString;
                        await SaveInitialMasterDataDownload(metaData);
                    }
                }
            }
        }

        /// <summary>
        /// Public entry for the TTMS list with denominator 13.
        /// </summary>
        public async Task DownloadAllMastersTTMSAsync()
        {
            var stepCount = 13;
            await DownloadAllMastersTTMSAsync(stepCount);
        }

        /// <summary>
        /// Merges changed rows into the stored table. It asks the server for rows changed since the
        /// stored stamp and, if any arrive, loads every local row, drops each local row whose Id
        /// matches a downloaded one, appends the downloaded rows, clears the table, saves the
        /// merged list and moves the stamp on. The retread-pattern, new-tire-brand,
        /// new-tire-pattern, new-tire-product and retread-brand downloads follow the same steps.
        /// </summary>
        private async Task DownloadNewTireProductCompanyItemsAsync()
        {
            // Stamp of the previous successful merge; it is passed to the server and later to the
            // save.
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.NewTireProductCompanyItem));

            var NewTireProductCompanyItemsLst = await masterRepository.DownloadNewTireProductCompanyItemsAsync(lastDate);
            // A null or empty answer writes nothing and keeps the stamp, so the next run asks
            // again with the same lastDate.
            if (NewTireProductCompanyItemsLst != null && NewTireProductCompanyItemsLst.Count > 0)
            {
                var NewTireProductCompanyItems = await masterSqlLiteRepository.GetAllNewTireProductCompanyItem();

                // For example, local Ids {1, 2, 3} and downloaded Ids {2, 4} leave local {1, 3},
                // and the merge below gives {1, 3, 2, 4}, so the server's version wins for Id 2.
                foreach (var place in NewTireProductCompanyItemsLst)
                {
                    // ToList takes a snapshot of the matches so removing from the list does not
                    // disturb the enumeration.
                    foreach (var item in NewTireProductCompanyItems.Where(x => x.Id == place.Id).ToList())
                    {
                        NewTireProductCompanyItems.Remove(item);
                    }
                }
                // Union also drops duplicates by the element type's default equality; after the Id
                // removal above it in effect appends the downloaded rows to the kept local ones.
                var newTireProductCompanyItemData = NewTireProductCompanyItems.Union(NewTireProductCompanyItemsLst);
                // The table is cleared before the save, so the merged list must contain every row
                // that should remain.
                await masterSqlLiteRepository.DeleteNewTireProductCompanyItem();
                await masterSqlLiteRepository.SaveNewTireProductCompanyItemsAsync(newTireProductCompanyItemData.ToList(), lastDate);
                // Updated only after the save returns, so a failed save leaves the old stamp and
                // the same changes are requested again.
                await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.NewTireProductCompanyItem), null);
            }
        }

        /// <summary>
        /// Unlike the merge methods, the downloaded list goes straight to the save together with
        /// lastDate, and the stamp is updated even when nothing came back; keeping or replacing old
        /// rows is left to SaveUsersByCompany. The pattern-group downloads scoped by CompanyId work
        /// the same way.
        /// </summary>
        public async Task DownloadUsersByCompany()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.CompanyUsers));
            var usersByCompany = await masterRepository.DownloadUsersByCompany(lastDate, accountService.CurrentUser.CompanyId);
            await masterSqlLiteRepository.SaveUsersByCompany(usersByCompany, lastDate);
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.CompanyUsers), null);
        }

        /// <summary>
        /// The only download in this class that swallows its own errors: the exception is tracked
        /// and the method completes normally, so a failure here never stops the sequential lists or
        /// fails DownloadAll. It keeps no stamp and fetches the full list every time.
        /// </summary>
        private async Task DownloadModels()
        {
            try
            {
                var models = await masterRepository.DownloadModels();
                await masterSqlLiteRepository.SaveModels(models);
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
        }

        /// <summary>
        /// Chooses between a first full load and an incremental one. A blank or missing stamp means
        /// no earlier sync, so only active manufacturers are fetched; otherwise every manufacturer
        /// changed since the stamp is fetched. For example, lastDate "" calls
        /// DownloadAllActiveVehicleManufacturers and then SaveVehicleManufacturers(makers, true).
        /// Damage categories and TRA codes follow the same steps.
        /// </summary>
        public async Task DownloadVehicleManufacturers()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.VehicleManufacturer));
            var hasIncrementalSyncRecord = !string.IsNullOrWhiteSpace(lastDate);
            List<Maker> makers;

            if (hasIncrementalSyncRecord)
            {
                makers = await masterRepository.DownloadAllVehicleManufacturers(lastDate);
            }
            else
            {
                makers = await masterRepository.DownloadAllActiveVehicleManufacturers();
            }

            // The second argument is true only on the first full load, which lets the repository
            // treat that save differently from an incremental one.
            await masterSqlLiteRepository.SaveVehicleManufacturers(makers, !hasIncrementalSyncRecord);
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.VehicleManufacturer), null);
        }

        /// <summary>
        /// Incremental download whose result and stamp are both handed to the save; the stamp is
        /// moved on even when the answer is empty.
        /// </summary>
        public async Task DownloadVehicleManufacturerCategories()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.VehicleManufacturerCategory));
            var models = await masterRepository.DownloadVehicleManufacturerCategories(lastDate);
            await masterSqlLiteRepository.SaveVehicleManufacturerCategories(models, lastDate);
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.VehicleManufacturerCategory), null);
        }

        /// <summary>
        /// Full download with no stamp; the whole list goes to SaveCurrencies on each call, as it
        /// does for countries.
        /// </summary>
        public async Task DownloadCurrencies()
        {
            var currencies = await masterRepository.DownloadCurrencies();
            await masterSqlLiteRepository.SaveCurrencies(currencies);
        }

        /// <summary>
        /// Passes false, so the stored stamp is used and stored rows the server did not send are
        /// kept.
        /// </summary>
        private async Task DownloadResourceDatas()
        {
            await DownloadResourceDataLanguageChanged(false);
        }

        /// <summary>
        /// Unlike DownloadResourceDataLanguageChanged, this path passes no language, neither merges
        /// nor deletes, and lets InsertOrReplaceAllAsync settle conflicts; resourceDatas must be
        /// non-null for Any().
        /// </summary>
        public async Task DownloadAllResourceDataByLastDownload()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.ResourceData));
            var resourceDatas = await masterRepository.DownloadAllResourceDataByLastDownload(lastDate);

            if (resourceDatas.Any())
            {
                await resourceSqlLiteRepository.InsertOrReplaceAllAsync(resourceDatas);

                // The stamp moves on only when rows arrived, so an empty answer repeats the same
                // request next time.
                await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.ResourceData), null);
            }
        }

        /// <summary>
        /// Refreshes the translation rows of the current user's language. With IsLanguangeChanged
        /// true the stamp is ignored (empty lastDate) and the stored rows are treated as empty, so
        /// the result is exactly the server's list for that language. With false, only changes
        /// since the stamp are fetched and merged into the stored rows. After the delete and
        /// reinsert the resource loader is refreshed so lookups use the new rows, and only then
        /// does the stamp move on.
        /// </summary>
        public async Task DownloadResourceDataLanguageChanged(bool IsLanguangeChanged = false)
        {
            string lastDate;
            if (IsLanguangeChanged)
            {
                lastDate = string.Empty;
            }
            else
            {
                lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.ResourceData));
            }
            // LanguageCode must be non-null; the trimmed code is used for the download, the local
            // read and the delete.
            var userLanguageCode = accountService.CurrentUser.LanguageCode.Trim();
            var resourceDataFromServer = await masterRepository.DownloadResourceDatas(userLanguageCode, lastDate);
            // A null or empty answer skips everything below, including the stamp update.
            if (resourceDataFromServer?.Count > 0)
            {
                try
                {
                    var resourceDataEqualityComparer = new ResourceDataEqualityComparer();
                    List<ResourceData> sqlLiteResourceData;
                    if (IsLanguangeChanged)
                    {
                        sqlLiteResourceData = new List<ResourceData>();
                    }
                    else
                    {
                        sqlLiteResourceData = await resourceSqlLiteRepository.GetResourceDataAsync(userLanguageCode);
                    }
                    // Stored rows the server did not send, compared with
                    // ResourceDataEqualityComparer. For example, stored {A, B, C} and server {B',
                    // D}, where B' matches B under that comparer, give extra {A, C} and merged {A,
                    // C, B', D}, so server versions win for matching rows.
                    var extraSqLite = sqlLiteResourceData.Except(resourceDataFromServer, resourceDataEqualityComparer);
                    var mergedResourceData = extraSqLite.Union(resourceDataFromServer, resourceDataEqualityComparer).Cast<ResourceData>().ToList();
                    // Every merged row, stored or downloaded, gets Id 0 before the reinsert, so no
                    // row keeps the key it had in either source.
                    mergedResourceData.ForEach(data => data.Id = 0);

                    // Delete and insert are separate calls; between them the language has no
                    // stored rows.
                    await resourceSqlLiteRepository.DeleteResourceDataAsync(userLanguageCode);
                    await resourceSqlLiteRepository.InsertAllResourceDataAsync(mergedResourceData);

                    // Called after the insert so the loader reloads from rows that are already
                    // stored.
                    await resourceLoader.RefreshResourceData(accountService.CurrentUser.LanguageCode);

                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.ResourceData), null);
                }
                catch (Exception ex)
                {
                    // Tracked and then rethrown, so the caller and the batch runner still see the
                    // failure.
                    analyticsService.TrackError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Full download with no stamp, handed whole to SaveCountries.
        /// </summary>
        private async Task DownloadCountries()
        {
            var countries = await masterRepository.DownloadCountries();
            await masterSqlLiteRepository.SaveCountries(countries);
        }

        private async Task DownLoadRetreadPatternGroupPatternByCompany()
        {
            // Incremental and limited to the current user's CompanyId; the stamp is updated even
            // when the answer is empty.
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.RetreadPatternGroupPattern));
            var RetreadPatternGroupPatterns = await masterRepository.DownLoadRetreadPatternGroupPatternByCompany(lastDate, accountService.CurrentUser.CompanyId);
            await masterSqlLiteRepository.SaveRetreadPatternGroupPatternByCompany(RetreadPatternGroupPatterns, lastDate);
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.RetreadPatternGroupPattern), null);
        }

        private async Task DownLoadRetreadPatternGroupsByCompany()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.RetreadPatternGroup));
            var RetreadPatternGroups = await masterRepository.DownLoadRetreadPatternGroupsByCompany(lastDate, accountService.CurrentUser.CompanyId);
            await masterSqlLiteRepository.SaveRetreadPatternGroupsByCompany(RetreadPatternGroups, lastDate);
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.RetreadPatternGroup), null);
        }

        /// <summary>
        /// Same merge as DownloadNewTireProductCompanyItemsAsync, on the RetreadPattern table and
        /// stamp.
        /// </summary>
        public async Task DownloadRetreadPatternsAsync()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.RetreadPattern));
            var retreadPatternLst = await masterRepository.DownloadRetreadPatternsAsync(lastDate);

            if (retreadPatternLst != null && retreadPatternLst.Count > 0)
            {
                var retreadPatterns = await masterSqlLiteRepository.GetAllRetreadPatternAsync();

                foreach (var retreadPattern in retreadPatternLst)
                {
                    foreach (var item in retreadPatterns.Where(x => x.Id == retreadPattern.Id).ToList())
                    {
                        retreadPatterns.Remove(item);
                    }
                }
                var retreadPatternData = retreadPatterns.Union(retreadPatternLst);
                await masterSqlLiteRepository.DeleteRetreadPattern();
                await masterSqlLiteRepository.SaveRetreadPatternsAsync(retreadPatternData.ToList(), lastDate);
                await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.RetreadPattern), null);
            }
        }

        /// <summary>
        /// Shortcut for reading a table's stamp; in this class only the two pattern-category
        /// downloads use it and UpdateLastDate.
        /// </summary>
        private async Task<string> GetLastDate(Constants.TableName TableName)
        {
            return await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(TableName));
        }

        /// <summary>
        /// Moves a table's stamp on through the same call the other downloads make directly.
        /// </summary>
        private async Task UpdateLastDate(Constants.TableName TableName)
        {
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(TableName), null);
        }

        /// <summary>
        /// Full download for the current user's language with no stamp. Vehicle types new, damages,
        /// billing types, operating segments, transport types, purchasing routes and influence
        /// levels follow the same steps.
        /// </summary>
        private async Task DownloadVehicleTypesAsync()
        {
            var vehicleTypes = await masterRepository.DownloadVehicleTypesAsync(accountService.CurrentUser.LanguageCode);
            await masterSqlLiteRepository.SaveVehicleTypesAsync(vehicleTypes);
        }

        private async Task DownloadVehicleTypesNewAsync()
        {
            var vehicleTypesNews = await masterRepository.DownloadVehicleTypesNewAsync(accountService.CurrentUser.LanguageCode);
            await masterSqlLiteRepository.SaveVehicleTypesNewAsync(vehicleTypesNews);
        }

        /// <summary>
        /// Saves the layouts for the current language, then fetches each layout photo that is not
        /// yet in the local folder, one after another.
        /// </summary>
        public async Task DownloadVehicleLayoutsAsync()
        {
            var vehicleLayouts = await masterRepository.DownloadVehicleLayoutsAsync(accountService.CurrentUser.LanguageCode);
            await masterSqlLiteRepository.SaveVehicleLayoutsAsync(vehicleLayouts);

            var vehicleLayoutsFromServer = new List<string>();
            // Both the normal and the dark-theme photo names are collected, so each layout can
            // need up to two files.
            vehicleLayoutsFromServer.AddRange(vehicleLayouts.Select(x => x.Photopath).ToList());
            vehicleLayoutsFromServer.AddRange(vehicleLayouts.Select(x => x.PhotoPathDarkTheme).ToList());

            var existingLayouts = await platformService.GetFilesFromVehicleLayoutsFolder();
            // Except removes names already on disk and also repeated names, so a photo listed
            // twice is fetched once. For example, server [a.png, a_dark.png, b.png, null] with
            // a.png on disk leaves [a_dark.png, b.png, null].
            var willDownload = vehicleLayoutsFromServer.Except(existingLayouts);
            foreach (var item in willDownload)
            {
                // Layouts without a photo name give null or empty entries, which are skipped here.
                if (!string.IsNullOrEmpty(item))
                {
                    // Each call checks the network first, so when offline the photos stay missing
                    // and are requested again on the next run.
                    await DownloadVehicleLayoutPhoto(item);
                }
            }
        }

        /// <summary>
        /// Same layout save and photo check as DownloadVehicleLayoutsAsync, but done while holding
        /// one slot of the caller's throttler and fetching every missing photo at once. The finally
        /// block releases the slot whether the work succeeds or throws.
        /// </summary>
        public async Task ProcessVehicleLayouts(SemaphoreSlim throttler)
        {
            try
            {
                await throttler.WaitAsync();
                var vehicleLayouts = await masterRepository.DownloadVehicleLayoutsAsync(accountService.CurrentUser.LanguageCode);
                await masterSqlLiteRepository.SaveVehicleLayoutsAsync(vehicleLayouts);

                var vehicleLayoutsFromServer = new List<string>();
                vehicleLayoutsFromServer.AddRange(vehicleLayouts.Select(x => x.Photopath).ToList());
                vehicleLayoutsFromServer.AddRange(vehicleLayouts.Select(x => x.PhotoPathDarkTheme).ToList());

                var existingLayouts = await platformService.GetFilesFromVehicleLayoutsFolder();
                // ToList gives a fixed order that photoBytes follows, so index i below pairs each
                // downloaded result with its file name.
                var willDownload = vehicleLayoutsFromServer.Except(existingLayouts).ToList();
                var photoBytes = new List<Task<byte[]>>();

                foreach (var item in willDownload)
                {
                    // Every download is started before any is awaited, so they run concurrently.
                    photoBytes.Add(masterRepository.DownloadVehicleLayoutPhoto(item));
                }

                // If any download throws, WhenAll throws, nothing is saved and the exception
                // leaves the method after the slot is released.
                await Task.WhenAll(photoBytes);

                var saveTasks = new List<Task>();
                for (int i = 0; i < photoBytes.Count; i++)
                {
                    // Already complete after WhenAll, so this only reads the result.
                    var photoBytesResult = await photoBytes[i];
                    // Null or empty results are skipped; those names stay missing on disk and are
                    // requested again next time.
                    if (photoBytesResult != null && photoBytesResult.Length > 0)
                    {
                        saveTasks.Add(platformService.SaveVehicleLayoutPhoto(photoBytesResult, willDownload[i]));
                    }
                }

                // The saves are also started together and awaited as a group.
                await Task.WhenAll(saveTasks);
            }
            finally
            {
                throttler.Release();
            }
        }

        /// <summary>
        /// Full download with no language or stamp; vehicle layout axles follow the same steps.
        /// </summary>
        private async Task DownloadVehicleLayoutMountingPositionAsync()
        {
            var vehicleLayoutMountingPositions = await masterRepository.DownloadVehicleLayoutMountingPositionAsync();
            await masterSqlLiteRepository.SaveVehicleLayoutMountingPositionAsync(vehicleLayoutMountingPositions);
        }

        private async Task DownloadDamagesAsync()
        {
            // Damage rows for the current language replace the stored set on each call through
            // SaveDamagesAsync.
            var damages = await masterRepository.DownloadDamagesAsync(accountService.CurrentUser.LanguageCode);
            await masterSqlLiteRepository.SaveDamagesAsync(damages);
        }

        /// <summary>
        /// Same first-full-load or incremental choice as DownloadVehicleManufacturers, on the
        /// DamageCategory stamp.
        /// </summary>
        private async Task DownloadDamageCategories()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.DamageCategory));
            var hasIncrementalSyncRecord = !string.IsNullOrWhiteSpace(lastDate);
            List<DamageCategory> categories;

            if (hasIncrementalSyncRecord)
            {
                categories = await masterRepository.DownloadAllDamageCategories(lastDate);
            }
            else
            {
                categories = await masterRepository.DownloadAllActiveDamageCategories();
            }

            await masterSqlLiteRepository.SaveDamageCategories(categories, !hasIncrementalSyncRecord);
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.DamageCategory), null);
        }

        /// <summary>
        /// Written through the same SaveDamagesAsync as DownloadDamagesAsync, but fetched without a
        /// language code.
        /// </summary>
        private async Task DownloadDamagesForTTMSAsync()
        {
            var damages = await masterRepository.DownloadDamagesForTTMSAsync();
            await masterSqlLiteRepository.SaveDamagesAsync(damages);
        }

        private async Task DownloadBillingTypesAsync()
        {
            var billingTypes = await masterRepository.DownloadBillingTypesAsync(accountService.CurrentUser.LanguageCode);
            await masterSqlLiteRepository.SaveBillingTypesAsync(billingTypes);
        }

        private async Task DownloadOperatingSegmentsAsync()
        {
            var operatingSegments = await masterRepository.DownloadOperatingSegmentsAsync(accountService.CurrentUser.LanguageCode);
            await masterSqlLiteRepository.SaveOperatingSegmentsAsync(operatingSegments);
        }

        private async Task DownloadTransportTypesAsync()
        {
            var transportTypes = await masterRepository.DownloadTransportTypesAsync(accountService.CurrentUser.LanguageCode);
            await masterSqlLiteRepository.SaveTransportTypesAsync(transportTypes);
        }

        private async Task DownloadPurchasingRoutesAsync()
        {
            var purchasingRoutes = await masterRepository.DownloadPurchasingRoutesAsync(accountService.CurrentUser.LanguageCode);
            await masterSqlLiteRepository.SavePurchasingRoutesAsync(purchasingRoutes);
        }

        private async Task DownloadInfluenceLevelsAsync()
        {
            var influenceLevels = await masterRepository.DownloadInfluenceLevelsAsync(accountService.CurrentUser.LanguageCode);
            await masterSqlLiteRepository.SaveInfluenceLevelsAsync(influenceLevels);
        }

        /// <summary>
        /// Sizes and size categories are fetched in full with no language or stamp.
        /// </summary>
        private async Task DownloadSizesAsync()
        {
            var sizes = await masterRepository.DownloadSizesAsync();
            await masterSqlLiteRepository.SaveSizesAsync(sizes);
        }

        private async Task DownloadSizeCategoryAsync()
        {
            var sizeCategories = await masterRepository.DownloadSizeCategoryAsync();
            await masterSqlLiteRepository.SaveSizeCategoryAsync(sizeCategories);
        }

        /// <summary>
        /// Same merge as DownloadNewTireProductCompanyItemsAsync, on the NewTireBrand table and
        /// stamp.
        /// </summary>
        public async Task DownloadNewTireBrandsAsync()
        {
            var lastDate = string.Empty;
            lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.NewTireBrand));
            var newTireBrandLst = await masterRepository.DownloadNewTireBrandsAsync(lastDate);

            if (newTireBrandLst != null && newTireBrandLst.Count > 0)
            {
                var newTireBrands = await masterSqlLiteRepository.GetAllNewTireBrandAsync();
                foreach (var newTireBrand in newTireBrandLst)
                {
                    foreach (var item in newTireBrands.Where(x => x.Id == newTireBrand.Id).ToList())
                    {
                        newTireBrands.Remove(item);
                    }
                }
                var NewTireData = newTireBrands.Union(newTireBrandLst);
                await masterSqlLiteRepository.DeleteNewTireBrand();
                await masterSqlLiteRepository.SaveNewTireBrandsAsync(NewTireData.ToList(), lastDate);

                await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.NewTireBrand), null);
            }
        }

        /// <summary>
        /// Same merge as DownloadNewTireProductCompanyItemsAsync, on the NewTirePattern table and
        /// stamp.
        /// </summary>
        public async Task DownloadNewTirePatternsAsync()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.NewTirePattern));
            var newTirePatternsLst = await masterRepository.DownloadNewTirePatternsAsync(lastDate);

            if (newTirePatternsLst != null && newTirePatternsLst.Count > 0)
            {
                var newTirePatterns = await masterSqlLiteRepository.GetAllNewTirePattern();
                foreach (var newTirePattern in newTirePatternsLst)
                {
                    foreach (var item in newTirePatterns.Where(x => x.Id == newTirePattern.Id).ToList())
                    {
                        newTirePatterns.Remove(item);
                    }
                }
                var newTirePatternData = newTirePatterns.Union(newTirePatternsLst);
                await masterSqlLiteRepository.DeleteNewTirePattern();
                await masterSqlLiteRepository.SaveNewTirePatternsAsync(newTirePatternData.ToList(), lastDate);

                await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.NewTirePattern), null);
            }
        }

        /// <summary>
        /// Incremental download through the shortcut helpers; the stamp moves on even when the
        /// answer is empty, as it does for retread pattern categories.
        /// </summary>
        private async Task DownloadNewTirePatternsCategoryAsync()
        {
            var lastDate = await GetLastDate(Constants.TableName.NewTirePatternCategory);
            var newTirePatternsCategories = await masterRepository.DownloadNewTirePatternsCategoryAsync(lastDate);
            await masterSqlLiteRepository.SaveNewTirePatternsCategoryAsync(newTirePatternsCategories, lastDate);
            await UpdateLastDate(Constants.TableName.NewTirePatternCategory);
        }

        private async Task DownloadRetreadPatternsCategoryAsync()
        {
            var lastDate = await GetLastDate(Constants.TableName.RetreadPatternCategory);
            var retreadPatternsCategories = await masterRepository.DownloadRetreadPatternsCategoryAsync(lastDate);
            await masterSqlLiteRepository.SaveRetreadPatternsCategoryAsync(retreadPatternsCategories, lastDate);
            await UpdateLastDate(Constants.TableName.RetreadPatternCategory);
        }

        /// <summary>
        /// Same merge as DownloadNewTireProductCompanyItemsAsync, on the NewTireProduct table and
        /// stamp.
        /// </summary>
        public async Task DownloadNewTireProductsAsync()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.NewTireProduct));
            var newTireProducts = await masterRepository.DownloadNewTireProductsAsync(lastDate);

            if (newTireProducts != null && newTireProducts.Count > 0)
            {
                var newTireProductsFromDB = await masterSqlLiteRepository.GetAllNewTireProduct();
                foreach (var place in newTireProducts)
                {
                    foreach (var item in newTireProductsFromDB.Where(x => x.Id == place.Id).ToList())
                    {
                        newTireProductsFromDB.Remove(item);
                    }
                }
                var newTireProductData = newTireProductsFromDB.Union(newTireProducts);
                await masterSqlLiteRepository.DeleteNewTireProduct();
                await masterSqlLiteRepository.SaveNewTireProductsAsync(newTireProductData.ToList(), lastDate);
                await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.NewTireProduct), null);
            }
        }

        /// <summary>
        /// Incremental and limited to the current user's CompanyId, like the retread pattern-group
        /// downloads.
        /// </summary>
        private async Task DownLoadNewTirePatternGroupsByCompany()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.NewTirePatternGroup));
            var newTirePatternGroups = await masterRepository.DownLoadNewTirePatternGroupsByCompany(lastDate, accountService.CurrentUser.CompanyId);
            await masterSqlLiteRepository.SaveNewTirePatternGroupsByCompany(newTirePatternGroups, lastDate);
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.NewTirePatternGroup), null);
        }

        private async Task DownLoadNewTirePatternGroupPatternsByCompany()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.NewTirePatternGroupPattern));
            var newTirePatternGroupPatterns = await masterRepository.DownLoadNewTirePatternGroupPatternsByCompany(lastDate, accountService.CurrentUser.CompanyId);
            await masterSqlLiteRepository.SaveNewTirePatternGroupPatternsByCompany(newTirePatternGroupPatterns, lastDate);
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.NewTirePatternGroupPattern), null);
        }

        /// <summary>
        /// Same merge as DownloadNewTireProductCompanyItemsAsync, on the RetreadBrand table and
        /// stamp.
        /// </summary>
        public async Task DownloadRetreadBrandsAsync()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.RetreadBrand));

            var retreadBrands = await masterRepository.DownloadRetreadBrandsAsync(lastDate);

            if (retreadBrands != null && retreadBrands.Count > 0)
            {
                var retreadBrandsFromDb = await masterSqlLiteRepository.GetAllRetreadBrandAsync();

                foreach (var retreadBrand in retreadBrands)
                {
                    foreach (var item in retreadBrandsFromDb.Where(x => x.Id == retreadBrand.Id).ToList())
                    {
                        retreadBrandsFromDb.Remove(item);
                    }
                }

                var retreadBrandsData = retreadBrandsFromDb.Union(retreadBrands);
                await masterSqlLiteRepository.DeleteRetreadBrand();
                await masterSqlLiteRepository.SaveRetreadBrandsAsync(retreadBrandsData.ToList(), lastDate);

                await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.RetreadBrand), null);
            }
        }

        /// <summary>
        /// Same merge as DownloadNewTireProductCompanyItemsAsync, on the RetreadProduct table and
        /// stamp.
        /// </summary>
        public async Task DownloadRetreadProductsAsync()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.RetreadProduct));
            var retreadProducts = await masterRepository.DownloadRetreadProductsAsync(lastDate);
            if (retreadProducts != null && retreadProducts.Count > 0)
            {
                var retreadProductsFromDb = await masterSqlLiteRepository.GetAllRetreadProductAsync();
                foreach (var place in retreadProducts)
                {
                    foreach (var item in retreadProductsFromDb.Where(x => x.Id == place.Id).ToList())
                    {
                        retreadProductsFromDb.Remove(item);
                    }
                }
                var retreadProductData = retreadProductsFromDb.Union(retreadProducts);
                await masterSqlLiteRepository.DeleteRetreadProduct();
                await masterSqlLiteRepository.SaveRetreadProductsAsync(retreadProductData.ToList(), lastDate);
                await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.RetreadProduct), null);
            }
        }

        /// <summary>
        /// Languages and both code-namespace tables are fetched in full with no stamp.
        /// </summary>
        private async Task DownloadLanguagesAsync()
        {
            var languages = await masterRepository.DownloadLanguages();
            await masterSqlLiteRepository.SaveLanguagesAsync(languages);
        }

        private async Task DownloadCodeNamespaces()
        {
            var codeNamespaces = await masterRepository.DownloadCodeNamespaces();
            await masterSqlLiteRepository.SaveCodeNamespaces(codeNamespaces);
        }

        private async Task DownloadCodeNamespaceValues()
        {
            var codeNamespaceValues = await masterRepository.DownloadCodeNamespaceValues();
            await masterSqlLiteRepository.SaveCodeNamespaceValues(codeNamespaceValues);
        }

        /// <summary>
        /// The Get methods from here on only read the local store. Most pass the current user's
        /// language code or id, so they return only what the last download stored for that user.
        /// </summary>
        public async Task<List<VehicleTypeNew>> GetAllVehicleTypeNews()
        {
            return await masterSqlLiteRepository.GetAllVehicleTypeNews(accountService.CurrentUser.LanguageCode);
        }

        public async Task<VehicleLayout> GetVehicleLayoutAsync(int vehicleLayoutId)
        {
            return await masterSqlLiteRepository.GetVehicleLayoutAsync(vehicleLayoutId, accountService.CurrentUser.LanguageCode);
        }

        /// <summary>
        /// Download vehicle layout photo from api and stores it to the external storage
        /// </summary>
        /// <param name="vehicleLayoutPhoto">Vehicle layout photo name</param>
        /// <returns></returns>
        private async Task DownloadVehicleLayoutPhoto(string vehicleLayoutPhoto)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                byte[] data = await masterRepository.DownloadVehicleLayoutPhoto(vehicleLayoutPhoto);
                if (data != null && data.Length > 0)
                {
                    await platformService.SaveVehicleLayoutPhoto(data, vehicleLayoutPhoto);
                }
            }
        }

        public async Task<List<VehicleLayout>> GetVehicleLayoutAsync()
        {
            return await masterSqlLiteRepository.GetVehicleLayoutAsync(accountService.CurrentUser.LanguageCode);
        }

        public async Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsAsync(int vehicleLayoutId)
        {
            return await masterSqlLiteRepository.GetVehicleLayoutMountingPositionsAsync(vehicleLayoutId);
        }

        public async Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsByDepotAsync(int depotId)
        {
            return await masterSqlLiteRepository.GetVehicleLayoutMountingPositionsByDepotAsync(depotId);
        }

        public async Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsWithoutSPAsync(int vehicleLayoutId)
        {
            return await masterSqlLiteRepository.GetVehicleLayoutMountingPositionsWithoutSPAsync(vehicleLayoutId);
        }

        public async Task<List<Damage>> GetDamagesAsync()
        {
            // Passes the whole CurrentUser, so the repository decides which user fields filter the
            // damages, as in the TTMS damage queries below.
            return await masterSqlLiteRepository.GetDamagesAsync(accountService.CurrentUser);
        }

        /// <summary>
        /// includeGivenIds is passed through unchanged; its default is null.
        /// </summary>
        public async Task<List<Damage>> GetDamageByUserPreferenceAsync(IEnumerable<int> includeGivenIds = null)
        {
            return await masterSqlLiteRepository.GetDamageByUserPreferenceAsync(accountService.CurrentUser, includeGivenIds);
        }

        /// <summary>
        /// Groups the user's damages by DamageLocationId and orders the groups by that key. For
        /// example, damages at locations 2, 1, 2 give group 1 with one damage and then group 2 with
        /// two.
        /// </summary>
        public async Task<List<DamageGroup>> GetDamageGroupsAsync(IEnumerable<int> includeGivenIds = null)
        {
            var result = (await GetDamageByUserPreferenceAsync(includeGivenIds))
                .GroupBy(d => d.DamageLocationId)
                .Select(d => new DamageGroup(d)
                {
                    DamageGroupId = d.Key
                }).OrderBy(d => d.DamageGroupId);

            return result.ToList();
        }

        public async Task<List<Damage>> GetDamagesForTTMSAsync()
        {
            return await masterSqlLiteRepository.GetDamagesForTTMSAsync(accountService.CurrentUser);
        }

        public async Task<List<Damage>> GetDamagesForTTMSFullAsync()
        {
            return await masterSqlLiteRepository.GetDamagesForTTMSFullAsync(accountService.CurrentUser);
        }

        public async Task<List<Damage>> GetFullDamagesForTTMSAsync()
        {
            return await masterSqlLiteRepository.GetFullDamagesForTTMSAsync(accountService.CurrentUser);
        }

        public async Task<List<BillingType>> GetBillingTypesAsync()
        {
            return await masterSqlLiteRepository.GetBillingTypesAsync(accountService.CurrentUser.LanguageCode);
        }

        public async Task<List<InfluenceLevel>> GetInfluenceLevelsAsync()
        {
            return await masterSqlLiteRepository.GetInfluenceLevelsAsync(accountService.CurrentUser.LanguageCode);
        }

        public async Task<List<OperatingSegment>> GetOperatingSegmentsAsync()
        {
            return await masterSqlLiteRepository.GetOperatingSegmentsAsync(accountService.CurrentUser.LanguageCode);
        }

        public async Task<List<PurchasingRoute>> GetPurchasingRoutesAsync()
        {
            return await masterSqlLiteRepository.GetPurchasingRoutesAsync(accountService.CurrentUser.LanguageCode);
        }

        public async Task<List<TransportType>> GetTransportTypesAsync()
        {
            return await masterSqlLiteRepository.GetTransportTypesAsync(accountService.CurrentUser.LanguageCode);
        }

        public async Task<List<Languages>> GetLanguagesAsync()
        {
            return await masterSqlLiteRepository.GetLanguagesAsync();
        }

        public async Task<Version> GetVersionAsync()
        {
            return await masterSqlLiteRepository.GetVersionAsync();
        }

        public async Task SaveVersion(Version version)
        {
            await masterSqlLiteRepository.SaveVersion(version);
        }

        /// <summary>
        /// Read and written by the sequential master downloads to track which steps of the initial
        /// download have finished.
        /// </summary>
        public async Task<InitialMasterDownload> GetInitialMasterDataDownloadAsync()
        {
            return await masterSqlLiteRepository.GetInitialMasterDataDownloadAsync();
        }

        public async Task SaveInitialMasterDataDownload(InitialMasterDownload initialMasterDownload)
        {
            await masterSqlLiteRepository.SaveInitialMasterDataDownload(initialMasterDownload);
        }

        /// <summary>
        /// Merges changed companies for the current user's CompanyId by Id, like the other merges,
        /// but no delete call precedes the save; the merged list and lastDate go to SaveCompanies.
        /// A null or empty answer writes nothing and keeps the stamp.
        /// </summary>
        public async Task DownloadCompanies()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.Company));
            var companies = await masterRepository.DownloadCompanies(lastDate, accountService.CurrentUser.CompanyId);

            if (companies != null && companies.Count > 0)
            {
                var companiesInSqlLite = await masterSqlLiteRepository.GetCompaniesAsync();
                IEnumerable<Company> masterData = null;
                // A null local list is allowed here; the downloaded companies are then saved on
                // their own.
                if (companiesInSqlLite != null)
                {
                    foreach (var company in companies)
                    {
                        foreach (var item in companiesInSqlLite.Where(x => x.Id == company.Id).ToList())
                        {
                            companiesInSqlLite.Remove(item);
                        }
                    }

                    // For example, stored Ids {5, 6} and downloaded {6} give {5, 6}, with the
                    // server's copy of 6.
                    masterData = companiesInSqlLite.Union(companies);
                }
                else
                {
                    masterData = companies;
                }

                await masterSqlLiteRepository.SaveCompanies(masterData.ToList(), lastDate);

                await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.Company), null);
            }
        }

        public async Task<List<Country>> GetCountriesAsync()
        {
            return await masterSqlLiteRepository.GetCountriesAsync();
        }

        public async Task<Country> GetCountryAsync(int countryId)
        {
            return await masterSqlLiteRepository.GetCountryAsync(countryId);
        }
        public async Task<List<Company>> GetCompaniesAsync()
        {
            return await masterSqlLiteRepository.GetCompaniesAsync();
        }

        public async Task<OperatingSegment> GetOperatingSegmentAsync(int operatingSegmentId)
        {
            return await masterSqlLiteRepository.GetOperatingSegmentAsync(operatingSegmentId, accountService.CurrentUser.LanguageCode);
        }

        public async Task<BillingType> GetBillingTypeAsync(int billingTypeId)
        {
            return await masterSqlLiteRepository.GetBillingTypeAsync(billingTypeId, accountService.CurrentUser.LanguageCode);
        }

        public async Task<PurchasingRoute> GetPurchasingRouteAsync(int purchasingRouteId)
        {
            return await masterSqlLiteRepository.GetPurchasingRouteAsync(purchasingRouteId, accountService.CurrentUser.LanguageCode);
        }

        public async Task<TransportType> GetTransportTypeAsync(int transportTypeId)
        {
            return await masterSqlLiteRepository.GetTransportTypeAsync(transportTypeId, accountService.CurrentUser.LanguageCode);
        }

        public async Task<NewTireBrand> GetNewTireBrandAsync(int brandId)
        {
            return await masterSqlLiteRepository.GetNewTireBrandAsync(brandId);
        }

        public async Task<RetreadBrand> GetRetreadBrandAsync(int brandId)
        {
            return await masterSqlLiteRepository.GetRetreadBrandAsync(brandId);
        }

        public async Task<IReadOnlyCollection<RetreadBrand>> GetRetreadBrandsAsync()
        {
            return await masterSqlLiteRepository.GetRetreadBrandsAsync();
        }

        public async Task<NewTireProduct> GetNewTireProductAsync(int newTireProductId)
        {
            return await masterSqlLiteRepository.GetNewTireProductAsync(newTireProductId);
        }

        public async Task<NewTireProductCompanyItem> GetNewTireProductByItemCodeandCompanyCodeAsync(string itemCode, string companyCode)
        {
            return await masterSqlLiteRepository.GetNewTireProductByItemCodeandCompanyCodeAsync(itemCode, companyCode);
        }

        public async Task<IReadOnlyCollection<NewTireProductCompanyItem>> GetAllNewTireProductCompanyItem()
        {
            return await masterSqlLiteRepository.GetAllNewTireProductCompanyItem();
        }

        public async Task<NewTireProduct> GetNewTireProductByIdsAsync(int sizeId, int brandId, int patternId)
        {
            return await masterSqlLiteRepository.GetNewTireProductByIdsAsync(sizeId, brandId, patternId);
        }

        /// <summary>
        /// Filters sizes by the current user's UserId rather than the language code.
        /// </summary>
        public async Task<IEnumerable<Size>> GetSizesByCurrentUser()
        {
            return await masterSqlLiteRepository.GetSizesByUserID(accountService.CurrentUser.UserId);
        }

        public async Task<Size> GetSizeAsync(int sizeId)
        {
            return await masterSqlLiteRepository.GetSizeAsync(sizeId);
        }

        public async Task<IReadOnlyCollection<SizeCategory>> GetAllSizeCatogoryAsync()
        {
            return await masterSqlLiteRepository.GetAllSizeCatogoryAsync();
        }

        public async Task<IReadOnlyCollection<Maker>> GetMakersAsync()
        {
            return await masterSqlLiteRepository.GetMakersAsync();
        }

        public async Task<IReadOnlyCollection<NewTireBrand>> GetNewTireBrandsAsync()
        {
            return await masterSqlLiteRepository.GetNewTireBrandsAsync();
        }

        public async Task<IReadOnlyCollection<NewTirePattern>> GetNewTirePatternsAsync()
        {
            return await masterSqlLiteRepository.GetNewTirePatternsAsync();
        }

        public async Task<List<NewTireProduct>> GetAllNewTireProductsAsync()
        {
            return await masterSqlLiteRepository.GetAllNewTireProduct();
        }

        public async Task<List<NewTirePatternCategory>> GetAllNewTirePatternCategoryAsync()
        {
            return await masterSqlLiteRepository.GetAllNewTirePatternCategoryAsync();
        }

        public async Task<List<RetreadPatternCategory>> GetAllRetreadPatternCategoryAsync()
        {
            return await masterSqlLiteRepository.GetAllRetreadPatternCategoryAsync();
        }

        public async Task<IReadOnlyCollection<RetreadPattern>> GetRetreadPatternsAsync()
        {
            return await masterSqlLiteRepository.GetRetreadPatternsAsync();
        }

        public async Task<List<RetreadPattern>> GetRetreadPatternsByBrandIdAsync(int brandId)
        {
            return await masterSqlLiteRepository.GetRetreadPatternsByBrandIdAsync(brandId);
        }

        public async Task<List<RetreadPattern>> GetRetreadPatternsByIdsAsync(int sizeId, int brandId)
        {
            return await masterSqlLiteRepository.GetRetreadPatternsByIdsAsync(sizeId, brandId);
        }

        public async Task<IReadOnlyCollection<Size>> GetSizesForNewTireProductsAsync()
        {
            return await masterSqlLiteRepository.GetSizesForNewTireProductsAsync();
        }

        public async Task<IReadOnlyCollection<Size>> GetSizesForNewTireProductsAsync(Guid userId)
        {
            return await masterSqlLiteRepository.GetSizesForNewTireProductsAsync(userId);
        }

        public async Task<IReadOnlyCollection<Size>> GetSizesForRetreadProductsAsync()
        {
            return await masterSqlLiteRepository.GetSizesForRetreadProductsAsync();
        }

        public async Task<IReadOnlyCollection<Size>> GetSizesForRetreadProductsAsync(Guid userId)
        {
            return await masterSqlLiteRepository.GetSizesForRetreadProductsAsync(userId);
        }

        public async Task<List<NewTireBrand>> GetNewTireBrandsBySizeAsync(int sizeId)
        {
            return await masterSqlLiteRepository.GetNewTireBrandsBySizeAsync(sizeId);
        }

        /// <summary>
        /// Same query as GetNewTireBrandsBySizeAsync(int), narrowed to the current user's UserId.
        /// </summary>
        public async Task<List<NewTireBrand>> GetNewTireBrandsBySizeByCurrentUserAsync(int sizeId)
        {
            return await masterSqlLiteRepository.GetNewTireBrandsBySizeAsync(sizeId, accountService.CurrentUser.UserId);
        }

        public async Task<NewTirePattern> GetNewTirePatternAsync(int patternId)
        {
            return await masterSqlLiteRepository.GetNewTirePatternAsync(patternId);
        }

        public async Task<RetreadPattern> GetRetreadPatternAsync(int patternId)
        {
            return await masterSqlLiteRepository.GetRetreadPatternAsync(patternId);
        }

        public async Task<List<NewTirePattern>> GetNewTirePatternsByIdsAsync(int sizeId, int brandId)
        {
            return await masterSqlLiteRepository.GetNewTirePatternsByIdsAsync(sizeId, brandId);
        }

        public async Task<List<NewTirePattern>> GetNewTirePatternsByIdsByCurrentUserAsync(int sizeId, int brandId)
        {
            // Same query as GetNewTirePatternsByIdsAsync, narrowed to the current user's UserId.
            return await masterSqlLiteRepository.GetNewTirePatternsByIdsAsync(sizeId, brandId, accountService.CurrentUser.UserId);
        }

        public async Task<List<RetreadPattern>> GetRetreadPatternsByIdsAsync(int sizeId, int brandId, Guid userId)
        {
            return await masterSqlLiteRepository.GetRetreadPatternsByIdsAsync(sizeId, brandId, userId);
        }

        public async Task<List<NewTirePattern>> GetPSRNewTirePatternsByBrandIdAsync(int brandId)
        {
            return await masterSqlLiteRepository.GetPSRNewTirePatternsByBrandIdAsync(brandId);
        }

        public async Task<List<RetreadBrand>> GetRetreadBrandsBySizeAsync(int sizeId)
        {
            return await masterSqlLiteRepository.GetRetreadBrandsBySizeAsync(sizeId);
        }

        public async Task<List<RetreadBrand>> GetRetreadBrandsBySizeAsync(int sizeId, Guid userId)
        {
            return await masterSqlLiteRepository.GetRetreadBrandsBySizeAsync(sizeId, userId);
        }

        public async Task<string> GetCompanyNameByCompanyId(int companyId)
        {
            return await masterSqlLiteRepository.GetCompanyNameByCompanyId(companyId);
        }

        public async Task<IReadOnlyCollection<RetreadPattern>> GetRetreadPatternAsync(int sizeId, int brandId)
        {
            return await masterSqlLiteRepository.GetRetreadPatternAsync(sizeId, brandId);
        }

        public async Task<RetreadProduct> GetRetreadProductByIdAsync(int retreadProductId)
        {
            return await masterSqlLiteRepository.GetRetreadProductByIdAsync(retreadProductId);
        }

        public async Task<List<RetreadProduct>> GetAllRetreadProductAsync()
        {
            return await masterSqlLiteRepository.GetAllRetreadProductAsync();
        }

        public async Task<RetreadProduct> GetRetreadProductByIdsAsync(int sizeId, int brandId, int patternId)
        {
            return await masterSqlLiteRepository.GetRetreadProductByIdsAsync(sizeId, brandId, patternId);
        }

        public async Task<OdometerReading> GetOdometerReadingByIdAsync(int odometerReadingId)
        {
            return await masterSqlLiteRepository.GetOdometerReadingByIdAsync(odometerReadingId);
        }

        public async Task<List<OdometerReading>> GetOdometerReadingByIndividualVehicleIdAsync(int individualVehicleId)
        {
            return await masterSqlLiteRepository.GetOdometerReadingByIndividualVehicleIdAsync(individualVehicleId);
        }

        /// <summary>
        /// bFEUser is passed straight through to the repository.
        /// </summary>
        public async Task<List<CompanyUsers>> GetUserLocallyAsync(bool bFEUser)
        {
            return await masterSqlLiteRepository.GetUserLocallyAsync(bFEUser);
        }

        private async Task DownloadVehicleLayoutAxleAsync()
        {
            var vehicleLayoutAxles = await masterRepository.DownloadVehicleLayoutAxleAsync();
            await masterSqlLiteRepository.SaveVehicleLayoutAxleAsync(vehicleLayoutAxles);

        }

        public async Task<List<VehicleLayoutAxle>> GetVehicleLayoutAxlesAsync(int vehicleLayoutId)
        {
            return await masterSqlLiteRepository.GetVehicleLayoutAxlesAsync(vehicleLayoutId);
        }

        public async Task<List<VehicleLayoutAxle>> GetVehicleLayoutAxlesByDepotAsync(int depotId)
        {
            return await masterSqlLiteRepository.GetVehicleLayoutAxlesByDepotAsync(depotId);
        }

        /// <summary>
        /// Skipped silently when offline, without error, so the stored mapping stays as it was.
        /// </summary>
        private async Task DownloadVehicleTypeNewVehicleLayoutMapping()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var languageCode = accountService.CurrentUser.LanguageCode;
                var vehicleTypeNewVehicleLayoutMappings = await fleetHttpRepository.DownloadVehicleTypeNewVehicleLayoutMapping(languageCode);
                await fleetSqlLiteRepository.SaveVehicleTypeNewVehicleLayoutMapping(vehicleTypeNewVehicleLayoutMappings);
            }

        }

        private async Task DownloadVehicleTypeNewVehicleLayoutMappingWithGroup()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var languageCode = accountService.CurrentUser.LanguageCode;
                var vehicleTypeNewVehicleLayoutMappings = await fleetHttpRepository.DownloadVehicleTypeNewVehicleLayoutMappingWithGroup(languageCode);
                // Saved through the same fleet repository call as the plain mapping; in both
                // sequential lists the grouped download runs right after the plain one.
                await fleetSqlLiteRepository.SaveVehicleTypeNewVehicleLayoutMapping(vehicleTypeNewVehicleLayoutMappings);
            }
        }

        public async Task UpdateVersionsAsync(string version, ApplicationHelper.ApplicationPlatform platform, ApplicationHelper.Applications application)
        {
            await masterSqlLiteRepository.UpdateVersionsAsync(version, platform, application);
        }

        /// <summary>
        /// Same first-full-load or incremental choice as DownloadVehicleManufacturers, on the
        /// TRACode stamp.
        /// </summary>
        public async Task DownloadTRACodeAsync()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.TRACode));
            var hasIncrementalSyncRecord = !string.IsNullOrWhiteSpace(lastDate);
            List<TRACode> codes;

            if (hasIncrementalSyncRecord)
            {
                codes = await masterRepository.DownloadTRACodesAsync(lastDate);
            }
            else
            {
                codes = await masterRepository.DownloadActiveTRACodesAsync();
            }

            await masterSqlLiteRepository.SaveTRACodeAsync(codes, !hasIncrementalSyncRecord);
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.TRACode), null);
        }

        /// <summary>
        /// The pattern name is trimmed before the lookup, so leading or trailing spaces do not
        /// affect the match; concatPatternName must be non-null.
        /// </summary>
        public async Task<NewTireProduct> GetNewTireProductByConcatNameAsync(int sizeId, int brandId, string concatPatternName)
        {
            var concatName = concatPatternName.Trim();
            return await masterSqlLiteRepository.GetNewTireProductByConcatNameAsync(sizeId, brandId, concatName);
        }

        /// <summary>
        /// Not async: the repository's task is returned to the caller as it stands.
        /// </summary>
        public Task<IReadOnlyCollection<NewTireProduct>> GetNewTireProductsWithIds(IEnumerable<int> ids)
        {
            return masterSqlLiteRepository.GetNewTireProductsWithIds(ids);
        }

        /// <summary>
        /// Full download with no stamp; this is the scanner-code step used by both sequential lists
        /// and DownloadAll.
        /// </summary>
        public async Task DownloadAllScannerCodeAsync()
        {
            var codes = await masterRepository.DownloadAllScannerCodeAsync();
            await masterSqlLiteRepository.SaveAllScannerCodeAsync(codes);
        }

        /// <summary>
        /// Incremental scanner-code download that asks the server with the stored ScannerCode
        /// stamp.
        /// </summary>
        public async Task DownloadScannerCodeAsync()
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.ScannerCode));
            var codes = await masterRepository.DownloadScannerCodeAsync(lastDate);
            await masterSqlLiteRepository.SaveScannerCodeAsync(codes);
        }

        public async Task<List<CodeNamespaceValue>> GetNewTireProductStarRatingWithResourceKeyAsync()
        {
            return await masterSqlLiteRepository.GetNewTireProductStarRatingWithResourceKeyAsync();
        }

        public async Task<List<TRACode>> GetAllTraCodeAsync()
        {
            return await masterSqlLiteRepository.GetAllTraCodeAsync();
        }

        /// <summary>
        /// The vehicles are passed through, so the repository resolves mounting positions for all
        /// of them in one query.
        /// </summary>
        public Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsForVehicles(IEnumerable<Vehicle> vehicles)
        {
            return masterSqlLiteRepository.GetVehicleLayoutMountingPositionsForVehicles(vehicles);
        }

        public Task<List<VehicleLayoutAxle>> GetVehicleLayoutAxlesForVehicles(IEnumerable<Vehicle> vehicles)
        {
            return masterSqlLiteRepository.GetVehicleLayoutAxlesForVehicles(vehicles);
        }
    }
}
