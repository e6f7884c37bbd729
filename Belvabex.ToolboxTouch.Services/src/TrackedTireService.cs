/*
 * Keeps a local SQLite copy of tracked tires and their related records in step with the server.
 * RefreshTrackedTireModelAsync pulls fleet reference data through the fleet and vehicle services,
 * then runs one incremental download per table, each keyed by a per-fleet, per-table last-download
 * stamp, and most of them skip server rows that are still flagged as edited on the device. Local
 * edits carry IsUpdated = true, and rows with negative ids are handled as not yet known to the
 * server. On the way up, DoSyncUpAsync uploads record by record and feeds failed Result objects
 * forward to hold back dependent records. SetUpdateTrackerData instead fills one batch
 * UpSyncModel, and DoProcessUpSyncResponse or ProcessUpSyncFailed settle the local flags
 * afterwards.
 */
namespace Belvabex.ToolboxTouch.Services
{
    using Belvabex.ToolboxTouch.Domain.Data;
    using Belvabex.ToolboxTouch.Domain.Enums;
    using Belvabex.ToolboxTouch.Domain.Helpers;
    using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
    using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
    using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
    using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
    using Belvabex.ToolboxTouch.Domain.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using PCLStorage;
    using System.IO;

    /// <summary>
    /// Holds no state beyond the injected services, so every call works straight on the SQLite and
    /// HTTP repositories. The public sync members are IsSyncUpRequiredAsync, DoSyncUpAsync,
    /// SetUpdateTrackerData, DoProcessUpSyncResponse and ProcessUpSyncFailed; the rest are local
    /// reads, local saves and forced deletes.
    /// </summary>
    public class TrackedTireService : ITrackedTireService, ISyncRequiredService
    {
        /// <summary>
        /// The server side of every download and upload. sqlLiteRepository below is the local
        /// store: downloads write into it, and uploads read flagged rows from it.
        /// </summary>
        private readonly ITrackedTireHttpRepository httpRepository;
        private readonly ITrackedTireSqlLiteRepository sqlLiteRepository;
        private readonly IAnalyticsService analyticsService;
        private readonly IAccountService _accountService;
        private readonly IFleetService fleetService;
        private readonly IVehicleService _vehicleService;
        /// <summary>
        /// Stores the last-download stamp for each fleet and table name. The DownloadAll methods
        /// read this stamp before calling the server and renew it afterwards, and a null or empty
        /// stamp makes them bulk insert instead of merging.
        /// </summary>
        private readonly IIncrementalSyncSqlLiteRepository incrementalSyncSqlLiteRepository;
        /// <summary>
        /// Queues photos for a later upload. It is used only in DoProcessUpSyncResponse, and only
        /// when the account is not on the new photo sync.
        /// </summary>
        private readonly IUnSyncPhotoService unSyncPhotoService;
        private readonly IPlatformService platformService;
        /// <summary>
        /// Downloads and the batch model read and write movement histories and rim inspection
        /// mappings through this service, not through sqlLiteRepository. ProcessUpSyncFailed,
        /// however, writes those two tables straight to sqlLiteRepository.
        /// </summary>
        private readonly IInspectionService inspectionService;

        /// <summary>
        /// Stores each dependency as given, without null checks. A missing dependency only shows up
        /// as a NullReferenceException in the first method that uses it.
        /// </summary>
        public TrackedTireService(
            IAccountService accountService,
            IFleetService fleetService,
            IVehicleService vehicleService,
            IIncrementalSyncSqlLiteRepository incrementalSyncSqlLiteRepository,
            ITrackedTireHttpRepository trackedTireHttpRepository,
            ITrackedTireSqlLiteRepository trackedTireSqlLiteRepository,
            IAnalyticsService analyticsService,
            IUnSyncPhotoService unSyncPhotoService,
            IPlatformService platformService,
            IInspectionService inspectionService)
        {
            this._accountService = accountService;
            this._vehicleService = vehicleService;
            this.httpRepository = trackedTireHttpRepository;
            this.sqlLiteRepository = trackedTireSqlLiteRepository;
            this.analyticsService = analyticsService;
            this.incrementalSyncSqlLiteRepository = incrementalSyncSqlLiteRepository;
            this.fleetService = fleetService;
            this.unSyncPhotoService = unSyncPhotoService;
            this.platformService = platformService;
            this.inspectionService = inspectionService;
        }

        /// <summary>
        /// Method for downloading all trackedTires
        /// </summary>
        /// <returns></returns>
        private async Task DownloadAllTrackedTiresAsync(int fleetId)
        {
            // When offline, the method returns without touching the stamp, so the next online run
            // asks the server for the same window again. Tires the server reports as deleted also
            // lose their inspection row in SQLite, after all tires have been written.
            if (await this.platformService.IsConnectedToNetwork())
            {
                // The stamp is passed to the server as a string and is not changed here. When it
                // is null or empty, the response is treated as a full first load and bulk inserted
                // without looking at local edits.
                var lastDate = await this.incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTire));
                var trackedTires = await this.httpRepository.GetAllTrackedTiresbyFleetId(fleetId, lastDate);
                if (string.IsNullOrEmpty(lastDate) && trackedTires.Any())
                {
                    await this.sqlLiteRepository.InsertAllTrackedTire(trackedTires);
                }
                else if (trackedTires.Any())
                {
                    // Incremental merge: server rows whose ids match tires still flagged as edited
                    // on the device are dropped, so pending local changes survive until they are
                    // uploaded. Example: the server returns ids 5, 7 and 9, and tire 7 has
                    // IsUpdated set locally, so only 5 and 9 are written.
                    var localyUpdatedTrackedTire = await this.sqlLiteRepository.GetLocallyUpdatedTrackedTire();
                    var locallyModifiedRecordIds = localyUpdatedTrackedTire.Select(x => x.Id);
                    trackedTires.RemoveAll(x => locallyModifiedRecordIds.Contains(x.Id));
                    List<TrackedTireInspection> deletedtrackedTireInspections = null;
                    foreach (TrackedTire _trackedTire in trackedTires)
                    {
                        await this.sqlLiteRepository.InsertOrUpdateTrackedTire(_trackedTire);
                        // For a tire the server marks as deleted, the single inspection found by
                        // tire id is collected. The IsDeleted flag set on it exists only on the
                        // in-memory object, because the removal below goes by id alone.
                        if (_trackedTire.IsDeleted)
                        {
                            var trackedTireInspection = await this.GetTrackedTireInspectionByTrackedTireId(_trackedTire.Id);
                            if (trackedTireInspection != null)
                            {
                                trackedTireInspection.IsDeleted = true;
                                if (deletedtrackedTireInspections == null)
                                {
                                    deletedtrackedTireInspections = new List<TrackedTireInspection> { trackedTireInspection };
                                }
                                else
                                {
                                    deletedtrackedTireInspections.Add(trackedTireInspection);
                                }
                            }
                        }
                    }
                    // Inspection removals run only after every tire has been written. That way
                    // each lookup in the loop above sees the inspections as they were before this
                    // download.
                    if (deletedtrackedTireInspections != null && deletedtrackedTireInspections.Count > 0)
                    {
                        foreach (TrackedTireInspection _item in deletedtrackedTireInspections)
                        {
                            await this.sqlLiteRepository.DeleteTrackedTireInspectionLocallyAsync(_item.Id);
                        }
                    }
                }
                // Reached only when nothing above threw, including when the server returned no
                // rows, so every successful call moves the stamp forward. An exception leaves the
                // old stamp in place, and the same window is asked for again next time.
                await this.incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTire));
            }
        }

        /// <summary>
        /// DownloadAllTrackedTireInspection
        /// </summary>
        /// <param name="fleetId"></param>
        /// <returns></returns>
        private async Task DownloadAllTrackedTireInspectionAsync(int fleetId)
        {
            // Uses the same stamp handling as the tire download. Inspections, however, are merged
            // as one list with InsertOrUpdateTrackedTireInspection, and ids still flagged as
            // edited locally are not removed first.
            if (await this.platformService.IsConnectedToNetwork())
            {
                var lastDownload = await this.incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTireInspection));
                var trackedTireInspections = await this.httpRepository.GetAllTrackedTireInspections(fleetId, lastDownload);
                if (trackedTireInspections.Any())
                {
                    if (string.IsNullOrEmpty(lastDownload))
                    {
                        await this.sqlLiteRepository.InsertAllTrackedTireInspection(trackedTireInspections);
                    }
                    else
                    {
                        await this.sqlLiteRepository.InsertOrUpdateTrackedTireInspection(trackedTireInspections);
                    }
                }
                await this.incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId( fleetId, Constants.GetTableName(Constants.TableName.TrackedTireInspection));
            }
        }

        /// <summary>
        /// Works like the inspection download: a full insert when no stamp is stored, a list
        /// insert-or-update otherwise. The photo stamp is then renewed, even when the response was
        /// empty.
        /// </summary>
        private async Task DownloadAllTrackedTireInspectionPhotosAsync(int fleetId)
        {
            if (await this.platformService.IsConnectedToNetwork())
            {
                var lastDownload = await this.incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTireInspectionPhoto));
                var trackedTireInspectionPhotos = await this.httpRepository.GetAllTrackedTireInspectionPhotos(fleetId, lastDownload);
                if (trackedTireInspectionPhotos.Any())
                {
                    if (string.IsNullOrEmpty(lastDownload))
                    {
                        await this.sqlLiteRepository.InsertAllTrackedTireInspectionPhotos(trackedTireInspectionPhotos);
                    }
                    else
                    {
                        await this.sqlLiteRepository.InsertOrUpdateTrackedTireInspectionPhotos(trackedTireInspectionPhotos);
                    }
                }
                await this.incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId,
                    Constants.GetTableName(Constants.TableName.TrackedTireInspectionPhoto));
            }
        }

        /// <summary>
        /// Suggested services follow the same pattern. As with photos, rows edited locally are not
        /// filtered out before the merge.
        /// </summary>
        private async Task DownloadAllTrackedTireInspectionSuggestedServicesAsync(int fleetId)
        {
            if (await this.platformService.IsConnectedToNetwork())
            {
                var lastDownload = await this.incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTireInspectionSuggestedService));
                var trackedTireInspectionSuggestedServices = await this.httpRepository.GetAllTrackedTireInspectionSuggestedServices(fleetId, lastDownload);
                if (trackedTireInspectionSuggestedServices.Any())
                {
                    if (string.IsNullOrEmpty(lastDownload))
                    {
                        await this.sqlLiteRepository.InsertAllTrackedTireInspectionSuggestedServices(trackedTireInspectionSuggestedServices);
                    }
                    else
                    {
                        await this.sqlLiteRepository.InsertOrUpdateTrackedTireInspectionSuggestedServices(trackedTireInspectionSuggestedServices);
                    }
                }
                await this.incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId,
                    Constants.GetTableName(Constants.TableName.TrackedTireInspectionSuggestedService));
            }
        }

        /// <summary>
        /// DownloadTrackedTireInspectionByVehicleId
        /// </summary>
        /// <param name="vehicleId"></param>
        /// <param name="lastDownload"></param>
        /// <returns></returns>
        private async Task DownloadTrackedTireInspectionByVehicleIdAsync(int vehicleId,string lastDownload)
        {
            // A vehicle-scoped refresh used after an upload or a forced local delete. The caller
            // supplies the stamp, and ForceToDeleteTrackedTireInspectionLocallyAsync passes an
            // empty string. No fleet stamp is touched, and the vehicle's own stamp is renewed only
            // when the server returned at least one inspection.
            if (await this.platformService.IsConnectedToNetwork())
            {               
                List<TrackedTireInspection> trackedTireInspections = null;                
                trackedTireInspections = await this.httpRepository.GetTrackedTireInspectionByVehicleId(vehicleId,lastDownload);
                if (trackedTireInspections.Any())
                {
                    await this.sqlLiteRepository.InsertOrUpdateTrackedTireInspection(trackedTireInspections);
                    await this.sqlLiteRepository.UpdateLastDownloadTrackedTireInspectionByVehicleId(vehicleId);
                }                            
            }
        }

        /// <summary>
        /// Download all TrackedTire Retreaded Histories
        /// </summary>
        /// <param name="fleetId"></param>
        /// <returns></returns>
        private async Task DownloadAllTrackedTireRetreadedHistoryAsync(int fleetId)
        {
            // Retread histories follow the tire pattern: a bulk insert on first load; otherwise
            // ids still flagged locally are dropped and the rest are saved one by one. Unlike
            // tires, there is no extra handling for rows the server marks as deleted.
            if (await this.platformService.IsConnectedToNetwork())
            {
                var lastDate = await this.incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTireRetreadHistory));

                var trackedTireRetreadHistory = await this.httpRepository.GetAllTrackedTireRetreadHistorysbyFleetId(fleetId, lastDate);
                if (string.IsNullOrEmpty(lastDate) && trackedTireRetreadHistory.Any())
                {
                    await this.sqlLiteRepository.InsertAllTrackedTireRetreadHistory(trackedTireRetreadHistory);
                }
                else if (trackedTireRetreadHistory.Any())
                {
                    var localyUpdatedTrackedTireRetreadHistory = await this.sqlLiteRepository.GetLocalUpdatedTrackedTireRetreadHistory();
                    var locallyModifiedRecordIds = localyUpdatedTrackedTireRetreadHistory.Select(x => x.Id);
                    trackedTireRetreadHistory.RemoveAll(x => locallyModifiedRecordIds.Contains(x.Id));

                    foreach (TrackedTireRetreadHistory _trackedTireRetreadHistory in trackedTireRetreadHistory)
                    {
                        await this.sqlLiteRepository.SaveTrackedTireRetreadHistoryLocallyAsync(_trackedTireRetreadHistory);
                    }
                }
                await this.incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTireRetreadHistory));
            }
        }

        /// <summary>
        /// DownloadAllTrackedTireFitmentHistory
        /// </summary>
        /// <param name="fleetId"></param>
        /// <returns></returns>
        private async Task DownloadAllTrackedTireFitmentHistoryAsync(int fleetId)
        {
            // Fitment histories use the same first-load and merge rules as retread histories, with
            // their own fitment-history stamp.
            if (await this.platformService.IsConnectedToNetwork())
            {
                var lastDate = await this.incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTireFitmentHistory));

                var trackedTireFitmentHistory = await this.httpRepository.GetAllTrackedTireFitmentHistorysbyFleetId(fleetId, lastDate);
                if (string.IsNullOrEmpty(lastDate) && trackedTireFitmentHistory.Any())
                {
                    await this.sqlLiteRepository.InsertAllTrackedTireFitmentHistory(trackedTireFitmentHistory);
                }
                else if (trackedTireFitmentHistory.Any())
                {
                    var localyUpdatedTrackedTireFitmentHistory = await this.sqlLiteRepository.GetLocalUpdatedTrackedTireFitmentHistory();
                    var locallyModifiedRecordIds = localyUpdatedTrackedTireFitmentHistory.Select(x => x.Id);
                    trackedTireFitmentHistory.RemoveAll(x => locallyModifiedRecordIds.Contains(x.Id));

                    foreach (TrackedTireFitmentHistory _trackedTireFitmentHistory in trackedTireFitmentHistory)
                    {
                        await this.sqlLiteRepository.SaveTrackedTireFitmentHistoryLocallyAsync(_trackedTireFitmentHistory);
                    }
                }
                await this.incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTireFitmentHistory));
            }
        }

        /// <summary>
        /// DownloadTrackedTireFitmentHistoryByVehicleIdAsync
        /// </summary>
        /// <param name="vehicleId"></param>
        /// <param name="lastDownload"></param>
        /// <returns></returns>
        private async Task DownloadTrackedTireFitmentHistoryByVehicleIdAsync(int vehicleId, string lastDownload)
        {
            // Saves every fitment row the server returns for the vehicle. Nothing is filtered out
            // for local edits and no stamp is updated here, so the caller's stamp alone decides
            // what comes back.
            if (await this.platformService.IsConnectedToNetwork())
            {
                List<TrackedTireFitmentHistory> trackedTireFitmentHistories = await this.httpRepository.GetTrackedTireFitmentHistoryByVehicleId(vehicleId, lastDownload);
                if (trackedTireFitmentHistories.Any())
                {                  
                    foreach (TrackedTireFitmentHistory _trackedTireFitmentHistory in trackedTireFitmentHistories)
                    {
                        await this.sqlLiteRepository.SaveTrackedTireFitmentHistoryLocallyAsync(_trackedTireFitmentHistory);
                    }
                }
            }
        }

        /// <summary>
        /// Download all Tracked Tire Other Costs
        /// </summary>
        /// <param name="fleetId"></param>
        /// <returns></returns>
        private async Task DownloadAllTrackedTireOtherCostAsync(int fleetId)
        {
            // Other costs use the same first-load and merge rules as retread histories, with the
            // other-cost stamp.
            if (await this.platformService.IsConnectedToNetwork())
            {
                var lastDate = await this.incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTireOtherCost));

                var trackedTireOtherCost = await this.httpRepository.GetAllTrackedTireOtherCostsbyFleetId(fleetId, lastDate);

                if (string.IsNullOrEmpty(lastDate) && trackedTireOtherCost.Any())
                {
                    await this.sqlLiteRepository.InsertAllTrackedTireOtherCost(trackedTireOtherCost);
                }
                else if (trackedTireOtherCost.Any())
                {
                    var localyUpdatedTrackedTireOtherCost = await this.sqlLiteRepository.GetLocalUpdatedTrackedTireOthetCost();
                    var locallyModifiedRecordIds = localyUpdatedTrackedTireOtherCost.Select(x => x.Id);
                    trackedTireOtherCost.RemoveAll(x => locallyModifiedRecordIds.Contains(x.Id));

                    foreach (TrackedTireOtherCost _trackedTireOtherCost in trackedTireOtherCost)
                    {
                        await this.sqlLiteRepository.SaveTrackedTireOtherCostLocallyAsync(_trackedTireOtherCost);
                    }
                }
                await this.incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTireOtherCost));
            }
        }

        /// <summary>
        /// DownloadAllOdometerReadingAsync
        /// </summary>
        /// <param name="fleetId"></param>
        /// <returns></returns>
        public async Task DownloadAllOdometerReadingAsync(int fleetId)
        {
            // This is the only public per-table download, and RefreshTrackedTireModelAsync runs it
            // before the other tables. On first load it uses InsertAllNoDeleteOdometerReading
            // rather than a plain insert-all. On later loads, readings still flagged as edited
            // locally are skipped and each remaining reading is saved one at a time.
            if (await this.platformService.IsConnectedToNetwork())
            {
                var lastDate = await this.incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.OdometerReading));

                var odometerReading = await this.httpRepository.GetAllOdometerReadingsByFleetId(fleetId, lastDate);
                if (string.IsNullOrEmpty(lastDate) && odometerReading.Any())
                {
                    await this.sqlLiteRepository.InsertAllNoDeleteOdometerReading(odometerReading);
                }
                else if (odometerReading.Any())
                {
                    var localyUpdatedOdometerReading = await this.sqlLiteRepository.GetLocalUpdatedOdometerReading();
                    var locallyModifiedRecordIds = localyUpdatedOdometerReading.Select(x => x.Id);
                    odometerReading.RemoveAll(x => locallyModifiedRecordIds.Contains(x.Id));

                    foreach (OdometerReading _odometerReading in odometerReading)
                    {                       
                        await this.sqlLiteRepository.SaveOdoMeterReadingLocallyAsync(_odometerReading);
                    }
                }
                await this.incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.OdometerReading));
            }
        }

        /// <summary>
        /// Movement histories are merged through inspectionService rather than sqlLiteRepository,
        /// under the same rules: a bulk insert when there is no stamp; otherwise ids still flagged
        /// locally are dropped and the rest are saved.
        /// </summary>
        private async Task DownloadAllTrackedTireMovementHistoryAsync(int fleetId)
        {
            if (await this.platformService.IsConnectedToNetwork())
            {
                var lastDate = await this.incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTireMovementHistory));

                var trackedTireMovementHistory = await this.httpRepository.GetAllTrackedTireMovementHistoryByFleetId(fleetId, lastDate);
                if (string.IsNullOrEmpty(lastDate) && trackedTireMovementHistory.Any())
                {
                    await this.inspectionService.InsertAllTrackedTireMovementHistory(trackedTireMovementHistory);
                }
                else if (trackedTireMovementHistory.Any())
                {
                    var localyUpdatedTrackedTireMovementHistory = await this.inspectionService.GetLocalUpdatedTrackedTireMovementHistory();
                    var locallyModifiedRecordIds = localyUpdatedTrackedTireMovementHistory.Select(x => x.Id);
                    trackedTireMovementHistory.RemoveAll(x => locallyModifiedRecordIds.Contains(x.Id));

                    foreach (TrackedTireMovementHistory _trackedTireMovementHistory in trackedTireMovementHistory)
                    {
                        await this.inspectionService.SaveTrackedTireMovementHistoryLocallyAsync(_trackedTireMovementHistory);
                    }
                }
                await this.incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTireMovementHistory));
            }
        }

        /// <summary>
        /// Rim inspection mappings take the same inspectionService route and use the same merge
        /// rules as movement histories.
        /// </summary>
        private async Task DownloadAllTrackedTireRimInspectionMappingAsync(int fleetId)
        {
            if (await this.platformService.IsConnectedToNetwork())
            {
                var lastDate = await this.incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTireRimInspectionMapping));

                var trackedTireRimInspectionMapping = await this.httpRepository.GetAllTrackedTireRimInspectionMappingByFleetId(fleetId, lastDate);
                if (string.IsNullOrEmpty(lastDate) && trackedTireRimInspectionMapping.Any())
                {
                    await this.inspectionService.InsertAllTrackedTireRimInspectionMapping(trackedTireRimInspectionMapping);
                }
                else if (trackedTireRimInspectionMapping.Any())
                {
                    var localyUpdatedTrackedTireRimInspectionMapping = await this.inspectionService.GetLocalUpdatedTrackedTireRimInspectionMapping();
                    var locallyModifiedRecordIds = localyUpdatedTrackedTireRimInspectionMapping.Select(x => x.Id);
                    trackedTireRimInspectionMapping.RemoveAll(x => locallyModifiedRecordIds.Contains(x.Id));

                    foreach (TrackedTireRimInspectionMapping _trackedTireRimInspectionMapping in trackedTireRimInspectionMapping)
                    {
                        await this.inspectionService.SaveTrackedTireRimInspectionMappingLocallyAsync(_trackedTireRimInspectionMapping);
                    }
                }
                await this.incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TrackedTireRimInspectionMapping));
            }
        }

        /// <summary>
        /// Gets TrackedTire based on Id.
        /// </summary>
        /// <param name="trackedTireId"></param>
        /// <returns></returns>
        public async Task<TrackedTire> GetTrackedTireByIdAsync(int trackedTireId)
        {            
            // Reads only the local store with no network call, so the result reflects the last
            // download or local save. The lookups that follow work the same way.
            return await this.sqlLiteRepository.GetTrackedTireByIdAsync(trackedTireId);        
        }

        public async Task<TrackedTire> GetTrackedTireIncludingDeletedByIdAsync(int trackedTireId)
        {            
            return await this.sqlLiteRepository.GetTrackedTireIncludingDeletedByIdAsync(trackedTireId);
        }

        /// <summary>
        /// Gets TrackedTire based on tireNumber.
        /// </summary>
        /// <param name="trackedTireNumber"></param>
        /// <returns></returns>
        public async Task<TrackedTire> GetTrackedTireByTireNumberAsync(string trackedTireNumber)
        {           
            return await this.sqlLiteRepository.GetTrackedTireByNumberAsync(trackedTireNumber);                     
        }

        /// <summary>
        /// GetTrackedTireByVehicleIdAsync
        /// </summary>
        /// <param name="individualVehicleId"></param>
        /// <param name="lastDownload"></param>
        /// <returns></returns>
        private async Task GetTrackedTireByVehicleIdAsync(int individualVehicleId, string lastDownload)
        {
            // Despite its name, this returns nothing. It downloads the vehicle's tires changed
            // since the given stamp and writes each one with InsertOrUpdateTrackedTire. Unlike
            // DownloadAllTrackedTiresAsync, it does not first remove ids that are still flagged as
            // edited locally.
            if (await this.platformService.IsConnectedToNetwork())
            {
                List<TrackedTire> trackedTires = await this.httpRepository.GetTrackedTireByVehicleId(individualVehicleId, lastDownload);
                if (trackedTires.Any())
                {
                    foreach (TrackedTire _trackedTire in trackedTires)
                    {
                        await this.sqlLiteRepository.InsertOrUpdateTrackedTire(_trackedTire);                       
                    }
                }
            }
        }

        /// <summary>
        /// Gets Odometer based on Id.
        /// </summary>
        /// <param name="odometerReadingId"></param>
        /// <returns></returns>
        public async Task<OdometerReading> GetOdometerReadingByIdAsync(int odometerReadingId)
        {            
            return await this.sqlLiteRepository.GetOdometerReadingByIdAsync(odometerReadingId);           
        }

        /// <summary>
        /// Gets TrackedTireRetreadHistory based on LocalId merged with Fleet Based Tire and Retread data.
        /// </summary>
        /// <param name="trackedTireRetreadHistoryId"></param>
        /// <returns></returns>
        public async Task<TrackedTireRetreadHistory> GetTrackedTireRetreadHistoryByIdAsync(int trackedTireRetreadHistoryId)
        {            
            return await this.sqlLiteRepository.GetTrackedTireRetreadHistoryByIdAsync(trackedTireRetreadHistoryId);                      
        }

        /// <summary>
        /// Gets TrackedTireFitmentHistory based on LocalId merged with Fleet Based Tire and Retread data.
        /// </summary>
        /// <param name="trackedTireFitmentHistoryId">TrackedTireFitmentHistory ID</param>
        /// <returns></returns>
        public async Task<TrackedTireFitmentHistory> GetTrackedTireFitmentHistoryByIdAsync(int trackedTireFitmentHistoryId)
        {
            return await this.sqlLiteRepository.GetTrackedTireFitmentHistoryByIdAsync(trackedTireFitmentHistoryId);
        }

        /// <summary>
        /// Gets TrackedTireRetreadHistory list based on TrackedTireId
        /// </summary>
        /// <param name="trackedTireId"></param>
        /// <returns></returns>
        public async Task<List<TrackedTireRetreadHistory>> GetTrackedTireRetreadHistoriesByTrackedTireIdAsync(int trackedTireId)
        {           
            return await this.sqlLiteRepository.GetTrackedTireRetreadHistoriesByTrackedTireIdAsync(trackedTireId);                      
        }

        public async Task<TrackedTireInspection> GetTrackedTireInspectionByIdAsync(int trackedTireInspectionId)
        {
            return await this.sqlLiteRepository.GetTrackedTireInspectionByIdAsync(trackedTireInspectionId);
        }

        /// <summary>
        /// Gets TrackedTireOtherCost based on Id.
        /// </summary>
        /// <param name="trackedTireOtherCostId"></param>
        /// <returns></returns>
        public async Task<TrackedTireOtherCost> GetTrackedTireOtherCostByIdAsync(int trackedTireOtherCostId)
        {                       
            return await this.sqlLiteRepository.GetTrackedTireOtherCostByIdAsync(trackedTireOtherCostId);                                  
        }

        /// <summary>
        /// Gets TrackedTireFitmentHistoryView list merged with Fleet Based Tire and Retread and English Regional Settings data.
        /// </summary>
        /// <param name="trackedTireId"></param>
        /// <returns></returns>
        public async Task<List<TrackedTireFitmentHistoryView>> GetFitmentHistoryViewsByTrackedTireIdAsync(int trackedTireId)
        {                        
            // Needs a signed-in user, because the current user's language code is passed to the
            // repository along with the tire id. A null CurrentUser throws here, before any query
            // runs.
            return await this.sqlLiteRepository.GetFitmentHistoryViewsByTrackedTireIdAsync(trackedTireId, _accountService.CurrentUser.LanguageCode);                                   
        }

        /// <summary>
        /// Gets TrackedTireRetreadHistoryView list merged with Fleet Based Tire and Retread data.
        /// </summary>
        /// <param name="trackedTireId"></param>
        /// <returns></returns>
        public async Task<List<TrackedTireRetreadHistoryView>> GetRetreadHistoryViewsByTrackedTireIdAsync(int trackedTireId)
        {                       
            return await this.sqlLiteRepository.GetRetreadHistoryViewsByTrackedTireIdAsync(trackedTireId);                     
        }

        /// <summary>
        /// Gets TrackedTireOtherCostView list merged with Fleet Based Tire and Retread data.
        /// </summary>
        /// <param name="trackedTireId"></param>
        /// <returns></returns>
        public async Task<List<TrackedTireOtherCostView>> GetOtherCostViewsByTrackedTireIdAsync(int trackedTireId)
        {                   
            return await this.sqlLiteRepository.GetOtherCostViewsByTrackedTireIdAsync(trackedTireId);                      
        }

        /// <summary>
        /// Check local db for any change need for sync
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsSyncUpRequiredAsync()
        {            
            // Delegates entirely to the repository; this class adds no check of its own on which
            // tables count as pending.
            return await this.sqlLiteRepository.IsSyncUpRequiredAsync();            
        }

        /// <summary>
        /// Uploads in a fixed order: plain tires, odometer readings, per-vehicle inspection
        /// bundles, tire photos, remaining fitment histories, retread histories and other costs.
        /// Each failed Result is kept, and later stages join on Result.Id and Result.Category to
        /// hold back records that point at a failed tire or odometer reading. Any exception ends
        /// the pass, and the failures gathered so far are returned.
        /// </summary>
        public async Task<List<Result>> DoSyncUpAsync()
        {
            // Collects failed or partly failed Results. Their Id, together with Category "Tracked
            // Tire" or "Odometer Reading", is what the filtering joins further down match against.
            List<Result> unsuccessfulResults = new List<Result>();
            try
            {                
                // Every tire flagged as updated. The photo pass after the vehicle uploads uses
                // this same list again, so its objects carry any id changes made during the
                // individual uploads.
                var trackedTires = await this.sqlLiteRepository.GetTrackedTireIsUpdated();
                var _trackedTire = new List<TrackedTire>();
                foreach (var item in trackedTires)
                {
                    // Tires that still have flagged inspection or fitment rows are not uploaded on
                    // their own. The per-vehicle step below sends tires inside
                    // TrackedTireInspectionDTO, together with those rows.
                    var hasAnyUpdatedTransaction = await this.sqlLiteRepository.IsTrackedTireHasUpdatedTransaction(item.Id);
                    if (!hasAnyUpdatedTransaction)
                    {
                        _trackedTire.Add(item);
                    }
                }


                if (_trackedTire != null && _trackedTire.Any())
                {
                    foreach (var item in _trackedTire)
                    {
                        // Each tire is uploaded separately. A null result takes the error branch,
                        // but only non-null results are added to the failure list.
                        TrackedTireResultModel result = await this.httpRepository.UploadTrackedTireAsync(item);

                        if (result != null && !result.HasError)
                        {
                            if(!string.IsNullOrEmpty(item.ImagePath))
                            {
                                // If the photo upload returns false, the tire's otherwise clean
                                // result goes into the failure list. Later joins then treat
                                // records that point at that id as failed, while the tire row
                                // itself is still rewritten below.
                                if(!await this.UploadTrackedTirePhotoAsync(result.Id, item.ImagePath))
                                {
                                    unsuccessfulResults.Add(result);
                                }                               
                            }
                            // A negative id marks a tire not yet known to the server. The
                            // repository receives both the local id and the server id before the
                            // local row is removed.
                            if (item.Id < 0)
                            {
                                await this.sqlLiteRepository.ReplaceNewWithActualTrackedTireAsync(item.Id, result.Id);
                            }
                            // The local row is deleted and saved again under the server id, with
                            // the flag cleared and the server's audit values, but only if the
                            // delete removed at least one row. SaveTrackedTireLocallyAsync then
                            // sets CreatedBy and LastUpdateBy to the current user name, so of the
                            // four audit values only the two dates from the server remain.
                            // Changing item.Id also changes the object held in trackedTires.
                            if (await this.sqlLiteRepository.DeleteTrackedTireAsync(item.Id) > 0)
                            {
                                item.Id = result.Id;
                                item.IsUpdated = false;
                                item.LastUpdateBy = result.LastUpdatedBy;
                                item.LastUpdateDateTime = result.LastUpdatedDateTime;
                                item.CreatedBy = result.CreatedBy;
                                item.CreatedDateTime = result.CreatedDateTime;
                                await this.SaveTrackedTireLocallyAsync(item);
                            }                            
                        }
                        else
                        {
                            if (result != null)
                            {
                                unsuccessfulResults.Add(result);
                            }
                            // Whenever the upload fails or returns nothing, the repository is
                            // told, by local id, that this tire's insert failed.
                            await this.sqlLiteRepository.UpdateCorrespondingTrackedTireIdTrackedTireInsertFailed(item.Id);                            
                        }
                    }
                }

                // Odometer readings go up one at a time before any inspection, because the
                // inspection and fitment filters below look for failed readings by id.
                var odoMeterGroups = await this.sqlLiteRepository.GetOdometerReadingIsUpdated();
                if (odoMeterGroups != null && odoMeterGroups.Any())
                {
                    foreach (var odoMeterGroup in odoMeterGroups)
                    {
                        // The reading's DateTime is turned into DateTimeString with
                        // UtcDateForIncrementalSync before upload. The formatted value stays on
                        // the object that is saved back locally.
                        odoMeterGroup.DateTimeString = UtcDateForIncrementalSync.ToDateString(odoMeterGroup.DateTime);

                        Result result = await this.httpRepository.UploadOdoMeterReadingAsync(odoMeterGroup);
                        if (result != null && !result.HasError)
                        {
                            // Same local-to-server id swap as for tires: a negative id is replaced
                            // through the repository. The row is then deleted and saved again with
                            // the server id and IsUpdated cleared, but only if the delete removed
                            // a row.
                            if (odoMeterGroup.Id < 0)
                            {
                                await this.sqlLiteRepository.ReplaceNewWithActualOdometerReadingId(odoMeterGroup.Id, result.Id);
                            }

                            if (await this.sqlLiteRepository.DeleteOdoMeterReadingLocallyAsync(odoMeterGroup.Id) > 0)
                            {
                                odoMeterGroup.Id = result.Id;
                                odoMeterGroup.IsUpdated = false;
                                await this.sqlLiteRepository.SaveOdoMeterReadingLocallyAsync(odoMeterGroup);
                            }                           
                        }
                        else
                        {
                            unsuccessfulResults.Add(result);
                        }
                    }
                }

                // A snapshot of flagged inspections, taken before the vehicle uploads run. The
                // fitment pass at the end matches against this snapshot, not against the state the
                // vehicle step leaves behind.
                var _trackedTireInspection = await this.sqlLiteRepository.GetTrackedTireInspectionIsUpdated();

                // Each vehicle with updated tracked tires gets one upload, and the vehicle's
                // stored last-download value goes with the bundle.
                var vehicles = await this.sqlLiteRepository.GetVehicleByUpdatedTrackedTire();
                var vehicleSyn = new List<TrackerInspectionResultModel>();
                foreach (var vehicle in vehicles)
                {
                    var _vehicleLastDownload = await this.sqlLiteRepository.GetLastDownloadDateTimeByUsingVehicleId(vehicle.Id);
                    var _trackedTires = await sqlLiteRepository.GetTrackedTireBasedOnVehicleId(vehicle.Id);
                    var inspectionDTO = new List<TrackedTireInspectionDTO>();
                    // Tires are visited in descending id order, so positive ids come before
                    // negative ones. Example: ids 12, -1, 3 and -4 go into the DTO list as 12, 3,
                    // -1, -4.
                    foreach (var item in _trackedTires.OrderByDescending( x=> x.Id).ToList())
                    {
                        var trackedTireInspactions = await sqlLiteRepository.GetTrackedTireInspectionWithIsUpdateByTrackedTire(item.Id);

                        // Drops inspections whose FitmentOdometerReadingId equals the Id of a
                        // failed "Odometer Reading" Result. Example: the failures hold Result Id
                        // -2, so an inspection pointing at -2 is held back while one pointing at
                        // 15 stays. In this join the names are swapped: list2 is the Result and
                        // list1 the inspection.
                        trackedTireInspactions = trackedTireInspactions.Except(
                        unsuccessfulResults
                         .Join
                         (
                             trackedTireInspactions,
                             list2 => list2.Id,
                             list1 => list1.FitmentOdometerReadingId,
                             (list2, list1) => new { list1, list2 }
                             )
                             .Where(a => a.list2.Category == "Odometer Reading")
                             .Select(a => a.list1)).ToList();

                        // The same filter on LastInspectionOdometerReadingId, so an inspection is
                        // held back if either of its two odometer references failed.
                        trackedTireInspactions = trackedTireInspactions.Except(
                        unsuccessfulResults
                         .Join
                         (
                             trackedTireInspactions,
                             list2 => list2.Id,
                             list1 => list1.LastInspectionOdometerReadingId,
                             (list2, list1) => new { list1, list2 }
                             )
                             .Where(a => a.list2.Category == "Odometer Reading")
                             .Select(a => a.list1)).ToList();

                        var trackedTireFitmentHistory = await sqlLiteRepository.GetTrackedTireFitmentHistoryWithIsUpdateByTrackedTire(item.Id);

                        // Keeps only fitment rows that share a MountGUID with a remaining
                        // inspection, where both are flagged updated. A fitment row whose
                        // inspection was held back above is therefore held back too. If two
                        // inspections share one MountGUID, the matching fitment row appears twice
                        // in the result.
                        trackedTireFitmentHistory = trackedTireInspactions
                             .Join
                             (
                                 trackedTireFitmentHistory,
                                 list1 => list1.MountGUID,
                                 list2 => list2.MountGUID,
                                 (list1, list2) => new { list1, list2 }
                                 )
                                 .Where(a => a.list1.IsUpdated && a.list2.IsUpdated)
                                 .Select(a => a.list2).ToList();

                        // Fitment rows are also checked on their own odometer references, with the
                        // same Result-to-row join used for inspections; this first check uses
                        // FitmentOdometerReadingId.
                        trackedTireFitmentHistory = trackedTireFitmentHistory.Except(
                        unsuccessfulResults
                         .Join
                         (
                             trackedTireFitmentHistory,
                             list2 => list2.Id,
                             list1 => list1.FitmentOdometerReadingId,
                             (list2, list1) => new { list1, list2 }
                             )
                             .Where(a => a.list2.Category == "Odometer Reading")
                             .Select(a => a.list1)).ToList();

                        // The second odometer check, on LastInspectionOdometerReadingId. After it,
                        // a fitment row goes up only if neither of its readings failed.
                        trackedTireFitmentHistory = trackedTireFitmentHistory.Except(
                        unsuccessfulResults
                         .Join
                         (
                             trackedTireFitmentHistory,
                             list2 => list2.Id,
                             list1 => list1.LastInspectionOdometerReadingId,
                             (list2, list1) => new { list1, list2 }
                             )
                             .Where(a => a.list2.Category == "Odometer Reading")
                             .Select(a => a.list1)).ToList();

                        // A DTO is built for every tire of the vehicle, including tires left with
                        // no inspections; the next step drops those.
                        inspectionDTO.Add(new TrackedTireInspectionDTO()
                        {
                            TrackedTire = item,
                            TrackedTireFitmentHistory = trackedTireFitmentHistory,
                            TrackedTireInspection = trackedTireInspactions
                        });
                    }

                    // A vehicle whose tires all ended up with no inspections sends nothing. Its
                    // fitment rows collected above are not sent in this step either.
                    inspectionDTO = inspectionDTO.Where(x => x.TrackedTireInspection.Any()).ToList();
                    if (inspectionDTO.Any())
                    {
                        TrackerInspectionModel trackerInspectionModel = new TrackerInspectionModel();
                        // The stored stamp is a string. Convert.ToDateTime gives DateTime.MinValue
                        // for null and throws FormatException for an empty or unreadable value.
                        // That exception is outside the inner try, so the outer catch ends the
                        // whole pass.
                        trackerInspectionModel.LastDownload = Convert.ToDateTime(_vehicleLastDownload);
                        trackerInspectionModel.LastDownloadString = UtcDateForIncrementalSync.ToDateString(trackerInspectionModel.LastDownload);
                        trackerInspectionModel.IndividualVehicleId = vehicle.Id;
                        trackerInspectionModel.TrackedTireInspectionDTO = inspectionDTO;

                        // The server returns a list of tire-level results, and each result carries
                        // its own lists of inspection and fitment results.
                        var results = await this.httpRepository.UploadTrackerInspectionModelAsync(trackerInspectionModel);
                        // An exception while handling these results ends the handling for this
                        // vehicle only, and the loop moves on to the next vehicle. Results not yet
                        // handled add nothing to the failure list.
                        try
                        {
                            foreach (var _result in results)
                            {
                                if (!_result.HasError)
                                {
                                    // When no inspection result for the tire failed, its flagged
                                    // local inspections are deleted, looked up by the result's id.
                                    // The vehicle refresh further down is what fetches the
                                    // server's versions again.
                                    if (!_result.TrackedTireInspectionResult.Any(x => x.HasError))
                                    {
                                        var questionInspection = await sqlLiteRepository.GetTrackedTireInspectionWithIsUpdateByTrackedTire(_result.Id);
                                        if (questionInspection != null && questionInspection.Any())
                                        {
                                            foreach (var question in questionInspection)
                                            {                                                
                                                await this.sqlLiteRepository.DeleteTrackedTireInspectionLocallyAsync(question.Id);
                                            }
                                        }

                                        // Fitment rows are removed only when both the inspection
                                        // results and the fitment results are clean. If the
                                        // inspections are clean but a fitment result failed, the
                                        // flagged fitment rows stay and no failure is recorded for
                                        // them.
                                        if (!_result.TrackedTireFitmentHistoryResult.Any(x => x.HasError))
                                        {
                                            var fitmentHistory = await this.sqlLiteRepository.GetTrackedTireFitmentHistoryWithIsUpdateByTrackedTire(_result.Id);
                                            if (fitmentHistory != null && fitmentHistory.Any())
                                            {
                                                foreach (var fitment in fitmentHistory)
                                                {
                                                    await this.sqlLiteRepository.DeleteTrackedTireFitmentHistoryLocallyAsync(fitment.Id);
                                                }
                                            }
                                        }

                                        // A negative result id marks a tire that was unknown to
                                        // the server. Here OriginalId is taken as the server id,
                                        // both for the photo upload and for repointing the local
                                        // id.
                                        if (_result.Id < 0)
                                        {
                                            var trackedTire = _trackedTires.FirstOrDefault(x => x.Id == _result.Id);

                                            if (trackedTire != null)
                                            {
                                                if (!string.IsNullOrEmpty(trackedTire.ImagePath))
                                                {
                                                    await this.UploadTrackedTirePhotoAsync(_result.OriginalId, trackedTire.ImagePath);
                                                }
                                                if (trackedTire.Id < 0)
                                                {
                                                    await this.sqlLiteRepository.ReplaceNewWithActualTrackedTireAsync(trackedTire.Id, _result.OriginalId);
                                                }
                                            }
                                        }
                                        // Any tire row still stored under the result id with a
                                        // negative id is then deleted.
                                        // GetTrackedTireByVehicleIdAsync below fetches the
                                        // server's tires when the fitment results are clean as
                                        // well.
                                        var anyTrackedTire = await this.sqlLiteRepository.GetTrackedTireByIdAsync(_result.Id);
                                        if (anyTrackedTire != null && anyTrackedTire.Id < 0)
                                        {
                                            await this.sqlLiteRepository.DeleteTrackedTireAsync(anyTrackedTire.Id);
                                        }
                                    }
                                    else
                                    {
                                        // Only the first failing inspection result is recorded, so
                                        // one tire adds at most one entry here, however many of
                                        // its inspections failed.
                                        var qstnError = _result.TrackedTireInspectionResult.FirstOrDefault(x => x.HasError);
                                        unsuccessfulResults.Add(qstnError);
                                    }
                                    // Repeats the inspection check so that the vehicle refresh
                                    // runs only when both inspection and fitment results are
                                    // clean. The vehicle's stamp is read again for each clean
                                    // result, so a vehicle with several clean tires is refreshed
                                    // once per tire.
                                    if (!_result.TrackedTireInspectionResult.Any(x => x.HasError))
                                    {
                                        if (!_result.TrackedTireFitmentHistoryResult.Any(x => x.HasError))
                                        {
                                            var lastDownload = await this.sqlLiteRepository.GetLastDownloadDateTimeByUsingVehicleId(trackerInspectionModel.IndividualVehicleId);
                                            await GetTrackedTireByVehicleIdAsync(trackerInspectionModel.IndividualVehicleId, lastDownload);
                                            await this.DownloadTrackedTireInspectionByVehicleIdAsync(trackerInspectionModel.IndividualVehicleId, lastDownload);
                                            await this.DownloadTrackedTireFitmentHistoryByVehicleIdAsync(trackerInspectionModel.IndividualVehicleId, lastDownload);
                                        }
                                    }
                                }
                                else
                                {
                                    // A tire-level error is recorded as it is, and nothing local
                                    // is removed for that tire.
                                    unsuccessfulResults.Add(_result);
                                }
                            }
                        }
                        catch (Exception es)
                        {

                        }
                    }
                }

                // Photo pass over the tires flagged at the start. The filter excludes only empty
                // strings, so a null ImagePath still reaches UploadTrackedTirePhotoAsync, which
                // then calls the server with a null stream. Tires uploaded on their own now carry
                // the server id; tires sent in a vehicle bundle still carry their earlier id.
                var trackedTiresWithPhoto = trackedTires.Where(e => e.ImagePath != string.Empty).ToList();
                foreach (var item in trackedTiresWithPhoto)
                {
                    await this.UploadTrackedTirePhotoAsync(item.Id, item.ImagePath);
                    // After each upload, the photo is fetched back from the server by the same id
                    // and written to local storage, and the tire's ImagePath is set to that file.
                    await this.DownloadTrackedTirePhotosAsync(item.Id);
                }

                var _trackedTireFitHistory = await this.sqlLiteRepository.GetTrackedTireFitmentHistoryIsUpdated();

                // Flagged fitment rows are paired by MountGUID with the inspection snapshot taken
                // before the vehicle step. A row is kept only when it is flagged and its paired
                // inspection is not. In the result selector, list1 is the fitment row and list2
                // the inspection, the reverse of the key selector names.
                _trackedTireFitHistory = _trackedTireFitHistory.Join(_trackedTireInspection, list2 => list2.MountGUID, list1 => list1.MountGUID, (list1, list2) => new { list1, list2 }).Where(a => !a.list2.IsUpdated && a.list1.IsUpdated).Select(a => a.list1).ToList();

                // Holds back fitment rows whose TrackedTireId matches a failed "Tracked Tire"
                // result. Example: the tire upload for id -5 failed, so a fitment row with
                // TrackedTireId -5 is not sent.
                _trackedTireFitHistory = _trackedTireFitHistory.Except(
                unsuccessfulResults
                 .Join
                 (
                     _trackedTireFitHistory,
                     list2 => list2.Id,
                     list1 => list1.TrackedTireId,
                     (list2, list1) => new { list1, list2 }
                     )
                     .Where(a => a.list2.Category == "Tracked Tire")
                     .Select(a => a.list1)).ToList();

                // Then come the same two odometer checks as in the vehicle step, first on
                // FitmentOdometerReadingId and then on LastInspectionOdometerReadingId.
                _trackedTireFitHistory = _trackedTireFitHistory.Except(
                unsuccessfulResults
                 .Join
                 (
                     _trackedTireFitHistory,
                     list2 => list2.Id,
                     list1 => list1.FitmentOdometerReadingId,
                     (list2, list1) => new { list1, list2 }
                     )
                     .Where(a => a.list2.Category == "Odometer Reading")
                     .Select(a => a.list1)).ToList();

                _trackedTireFitHistory = _trackedTireFitHistory.Except(
                unsuccessfulResults
                 .Join
                 (
                     _trackedTireFitHistory,
                     list2 => list2.Id,
                     list1 => list1.LastInspectionOdometerReadingId,
                     (list2, list1) => new { list1, list2 }
                     )
                     .Where(a => a.list2.Category == "Odometer Reading")
                     .Select(a => a.list1)).ToList();

                if (_trackedTireFitHistory != null && _trackedTireFitHistory.Any())
                {
                    foreach (var trackedTireFitmentHistory in _trackedTireFitHistory)
                    {
                        // Each remaining fitment row is sent alone. On success, the local row is
                        // swapped for one under the server id with IsUpdated cleared; on failure,
                        // the result is recorded.
                        var result = await this.httpRepository.UploadTrackedTireFitmentHistoryAsync(trackedTireFitmentHistory);
                        if (result != null && !result.HasError)
                        {
                            if (await this.sqlLiteRepository.DeleteTrackedTireFitmentHistoryLocallyAsync(trackedTireFitmentHistory.Id) > 0)
                            {
                                trackedTireFitmentHistory.Id = result.Id;
                                trackedTireFitmentHistory.IsUpdated = false;
                                trackedTireFitmentHistory.IsUpdated = false;
                                await this.sqlLiteRepository.SaveTrackedTireFitmentHistoryLocallyAsync(trackedTireFitmentHistory);
                            }
                        }
                        else
                        {
                            unsuccessfulResults.Add(result);
                        }
                    }
                }

                // Retread histories are held back only when their tire failed; odometer failures
                // do not affect them.
                var _trackedTireRetreadHistory = await this.sqlLiteRepository.GetTrackedTireRetreadHistoryIsUpdated();

                _trackedTireRetreadHistory = _trackedTireRetreadHistory.Except(
                unsuccessfulResults
                 .Join
                 (
                     _trackedTireRetreadHistory,
                     list2 => list2.Id,
                     list1 => list1.TrackedTireId,
                     (list2, list1) => new { list1, list2 }
                     )
                     .Where(a => a.list2.Category == "Tracked Tire")
                     .Select(a => a.list1)).ToList();

                if (_trackedTireRetreadHistory != null && _trackedTireRetreadHistory.Any())
                {

                    foreach (TrackedTireRetreadHistory trackedTireRetreadHistory in _trackedTireRetreadHistory)
                    {
                        // Uses the same delete-and-save-again under the server id as tires and
                        // copies the server's audit fields. Here the repository save is called
                        // directly, so this class does not replace them with the current user
                        // name.
                        var result = await this.httpRepository.UploadTrackedTireRetreadHistoryAsync(trackedTireRetreadHistory);
                        if (result != null && !result.HasError)
                        {
                            if (await this.sqlLiteRepository.DeleteTrackedTireRetreadHistoryLocallyAsync(trackedTireRetreadHistory.Id) > 0)
                            {
                                trackedTireRetreadHistory.Id = result.Id;
                                trackedTireRetreadHistory.IsUpdated = false;
                                trackedTireRetreadHistory.LastUpdateBy = result.LastUpdatedBy;
                                trackedTireRetreadHistory.LastUpdateDateTime = result.LastUpdatedDateTime;
                                trackedTireRetreadHistory.CreatedBy = result.CreatedBy;
                                trackedTireRetreadHistory.CreatedDateTime = result.CreatedDateTime;
                                await this.sqlLiteRepository.SaveTrackedTireRetreadHistoryLocallyAsync(trackedTireRetreadHistory);
                            }
                        }
                        else
                        {
                            unsuccessfulResults.Add(result);
                        }
                    }
                }

                // Other costs use the same tire-based filter and the same upload-and-save-again
                // steps as retread histories.
                var trackedTireOtherCosts = await this.sqlLiteRepository.GetTrackedTireOtherCostIsUpdated();

                trackedTireOtherCosts = trackedTireOtherCosts.Except(
                unsuccessfulResults
                 .Join
                 (
                     trackedTireOtherCosts,
                     list2 => list2.Id,
                     list1 => list1.TrackedTireId,
                     (list2, list1) => new { list1, list2 }
                     )
                     .Where(a => a.list2.Category == "Tracked Tire")
                     .Select(a => a.list1)).ToList();

                if (trackedTireOtherCosts != null && trackedTireOtherCosts.Any())
                {
                    foreach (TrackedTireOtherCost trackedTireOtherCost in trackedTireOtherCosts)
                    {
                        var result = await this.httpRepository.UploadTrackedTireOtherCostAsync(trackedTireOtherCost);
                        if (result != null && !result.HasError)
                        {
                            if (await this.sqlLiteRepository.DeleteTrackedTireOtherCostLocallyAsync(trackedTireOtherCost.Id) > 0)
                            {
                                trackedTireOtherCost.Id = result.Id;
                                trackedTireOtherCost.IsUpdated = false;
                                trackedTireOtherCost.LastUpdateBy = result.LastUpdatedBy;
                                trackedTireOtherCost.LastUpdateDateTime = result.LastUpdatedDateTime;
                                trackedTireOtherCost.CreatedBy = result.CreatedBy;
                                trackedTireOtherCost.CreatedDateTime = result.CreatedDateTime;
                                await this.sqlLiteRepository.SaveTrackedTireOtherCostLocallyAsync(trackedTireOtherCost);
                            }
                        }
                        else
                        {
                            unsuccessfulResults.Add(result);
                        }
                    }
                }
            }            
            catch (Exception ex)
            {}

            // Callers get every recorded failure, including a partial list when an exception cut
            // the pass short. An empty list does not by itself show that everything was sent,
            // because held-back records add no entry.
            return unsuccessfulResults;
        }

         /// <summary>
         /// Sends a tire photo read from a local file path. A path that finds no file gives false
         /// without a server call, while a null path still calls the server with a null stream and
         /// a null file name. The opened stream is handed to the HTTP repository.
         /// </summary>
         [Obsolete("This functionality will be removed after new photo sync implementation")]
        public async Task<bool> UploadTrackedTirePhotoAsync(int trackeTireId, string photoFileName)
        {            
            if (photoFileName != null)
            {
                var file = await FileSystem.Current.GetFileFromPathAsync(photoFileName);
                if (file != null)
                {
                    Stream fileHandler = await file.OpenAsync(PCLStorage.FileAccess.Read);
                    return await this.httpRepository.UploadTrackedTirePhotoAsync(fileHandler, trackeTireId, file.Name);
                }
                return false;
            }
            else
            {
                return await this.httpRepository.UploadTrackedTirePhotoAsync(null, trackeTireId, photoFileName);
            }
        }        

        /// <summary>
        /// Saves a trackedTire locally (sqlite).
        /// </summary>
        /// <param name="trackedTire"></param>
        /// <returns></returns>
        private async Task<bool> SaveTrackedTireLocallyAsync(TrackedTire trackedTire)
        {                     
            // Every tire save in this class passes through here, so CreatedBy is reset to the
            // current user even for tires that already exist. A null CurrentUser throws before
            // anything is stored.
            trackedTire.CreatedBy = this._accountService.CurrentUser.UserName;
            trackedTire.LastUpdateBy = this._accountService.CurrentUser.UserName;
            bool result = await this.sqlLiteRepository.SaveTrackedTireLocallyAsync(trackedTire);
            return result;           
        }

        public async Task<bool> SaveTrackedTireRetreadHistoryAsync(TrackedTireRetreadHistory trackedTireRetreadHistory)
        {            
            // Setting IsUpdated is what makes the record show up in the next sync-up. A null
            // argument returns false without touching storage.
            bool result = false;
            if (trackedTireRetreadHistory != null)
            {
                trackedTireRetreadHistory.IsUpdated = true;
                result = await this.sqlLiteRepository.SaveTrackedTireRetreadHistoryLocallyAsync(trackedTireRetreadHistory);               
            }            
            return result;            
        }

        /// <summary>
        /// Saves the inputted TrackedTire locally.
        /// </summary>
        /// <param name="trackedTire"></param>
        /// <returns></returns>
        public async Task<bool> SaveTrackedTireAsync(TrackedTire trackedTire)
        {            
            // The same flag-then-save rule for tires, routed through SaveTrackedTireLocallyAsync
            // so the user fields are filled in.
            bool result = false;
            if (trackedTire != null)
            {
                trackedTire.IsUpdated = true;
                result = await this.SaveTrackedTireLocallyAsync(trackedTire);
            }            
            return result;            
        }

        /// <summary>
        /// Saves the inputted TrackedTires 
        /// </summary>
        /// <param name="trackedTires"></param>
        /// <returns></returns>
        public async Task<Dictionary<int, string>> SaveTrackedTiresAsync(int fleetId, List<TrackedTire> trackedTires)
        {
            // Returns a map from tire id to outcome: "0" means saved, "DuplicateRecord" means
            // rejected, and "AddError" means the save failed. Tire ids must be unique in the list,
            // because two rejected tires with the same id make Dictionary.Add throw
            // ArgumentException.
            Dictionary<int, string> returnResult = new Dictionary<int, string>();
            if (trackedTires != null)
            {
                foreach (var trackedTire in trackedTires)
                {
                    // The first pass only decides which tires may be saved. A tire number already
                    // present for the fleet is allowed again only when the stored match is flagged
                    // deleted. Example: number 4411 exists and is deleted, so the new tire is
                    // flagged and saved; if 4411 exists and is not deleted, the tire gets
                    // "DuplicateRecord".
                    if (await this.sqlLiteRepository.IsTireNumberExistLocally(fleetId, trackedTire.TireNumber))
                    {
                        var deletedTrackedTire = await this.sqlLiteRepository.GetDeletedTireNumberExistLocally(fleetId, trackedTire.TireNumber);
                        if (deletedTrackedTire != null && deletedTrackedTire.IsDeleted)
                        {
                            trackedTire.IsUpdated = true;
                        }
                        else
                        {
                            returnResult.Add(trackedTire.Id, "DuplicateRecord");
                        }
                    }
                    else
                    {
                        trackedTire.IsUpdated = true;
                    }
                }

                // The second pass saves every tire not rejected. An id already in the map is
                // skipped, so a later tire with the same id as a saved one gets no entry of its
                // own.
                foreach (var trackedTire in trackedTires)
                {
                    if (!returnResult.Keys.Contains(trackedTire.Id))
                    {
                        if (await this.SaveTrackedTireLocallyAsync(trackedTire))
                        {
                            returnResult.Add(trackedTire.Id, "0");

                            // Each successful save also records a movement history entry with the
                            // Inspection activity status at the current UTC time.
                            await this.inspectionService.CreateAndSaveTrackedTireMovementHistoryAsync(trackedTire.Id, TrackedTireMovementActivityStatus.Inspection, DateTime.UtcNow, null); 
                        }
                        else
                        {
                            returnResult.Add(trackedTire.Id, "AddError");
                        }
                    }
                }
            }

            return returnResult;
        }

        /// <summary>
        /// SaveTrackedTireRetreadHistoriesAsync
        /// </summary>
        /// <param name="trackedTireRetreadHistories"></param>
        /// <returns></returns>
        public async Task<Dictionary<int, string>> SaveTrackedTireRetreadHistoriesAsync(List<TrackedTireRetreadHistory> trackedTireRetreadHistories)
        {
            // All entries are flagged first. The key check then saves only the first record for
            // each id, and later records with a repeated id are neither saved nor reported.
            Dictionary<int, string> returnResult = new Dictionary<int, string>();

            if (trackedTireRetreadHistories != null)
            {
                foreach (var trackedTireRetreadHistory in trackedTireRetreadHistories)
                {
                    trackedTireRetreadHistory.IsUpdated = true;
                }

                foreach (var trackedTireRetreadHistory in trackedTireRetreadHistories)
                {
                    if (!returnResult.Keys.Contains(trackedTireRetreadHistory.Id))
                    {
                        if (await this.sqlLiteRepository.SaveTrackedTireRetreadHistoryLocallyAsync(trackedTireRetreadHistory))
                        {
                            returnResult.Add(trackedTireRetreadHistory.Id, "0");
                        }
                        else
                        {
                            returnResult.Add(trackedTireRetreadHistory.Id, "AddError");
                        }
                    }
                }
            }
            return returnResult;
        }

        public async Task<int> GetNextNewTrackedTireIdAsync()
        {            
            // The next id comes from the local store only; no server round trip is made, and the
            // same holds for the retread counterpart below.
            return await this.sqlLiteRepository.GetNextNewTrackedTireIdAsync();            
        }

        /// <summary>
        /// GetNextNewTrackedTireRetreadHistoryIdAsync
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetNextNewTrackedTireRetreadHistoryIdAsync()
        {
            return await this.sqlLiteRepository.GetNextNewTrackedTireRetreadHistoryIdAsync();
        }

        /// <summary>
        /// GetTrackedTireViewsWithoutUnknownTiresByFleetIdAsync
        /// </summary>
        /// <param name="fleetId"></param>
        /// <returns>List<TrackedTireView></returns>
        public async Task<List<TrackedTireView>> GetTrackedTireViewsWithoutUnknownTiresByFleetIdAsync(int fleetId)
        {
            // Each view gets one extra SQLite query for its retread data, so the cost grows with
            // the number of tires. Views with no retread view keep their own retread fields.
            List<TrackedTireView> tireViewList = await this.sqlLiteRepository.GetTrackedTireViewsWithoutUnknownTiresByFleetIdAsync(fleetId);

            foreach (var trackedTire in tireViewList)
            {
                var retreadView = await this.GetRetreadViewByTrackedTireIdAsync(trackedTire.Id);
                if (retreadView != null)
                {
                    trackedTire.RetreadProductName = retreadView.RetreadProductName;
                    trackedTire.Life = retreadView.Life;
                    trackedTire.FleetRetreadId = retreadView.FleetRetreadId;
                }
            }

            return tireViewList;
        }

        /// <summary>
        /// GetRetreadViewByTrackedTireIdAsync
        /// </summary>
        /// <param name="trackedTireId"></param>
        /// <returns></returns>
        private async Task<TrackedTireView> GetRetreadViewByTrackedTireIdAsync(int trackedTireId)
        {
            return await this.sqlLiteRepository.GetRetreadViewByTrackedTireIdAsync(trackedTireId);
        }

        public async Task<List<TrackedTire>> GetKnownTrackedTiresByFleetId(int fleetId)
        {
            return await this.sqlLiteRepository.GetKnownTrackedTiresByFleetId(fleetId);
        }

        public async Task<TrackedTireInspection> GetTrackedTireInspectionByTrackedTireId(int trackedTireId)
        {
            // Returns a single inspection for the tire. DownloadAllTrackedTiresAsync and
            // GetMinRTDByTrackedTireIdAsync both rely on this one-row lookup.
            return await  this.sqlLiteRepository.GetTrackedTireInspectionByTrackedTireId(trackedTireId);
        }

        /// <summary>
        /// The smallest of up to four tread-depth readings on the tire's inspection: the two
        /// fitment values and the two last-inspection values. Example: 8.5, null, 6.0 and 6.5 give
        /// 6.0. If all four are null, or no inspection is found, the result is null.
        /// </summary>
        public async Task<double?> GetMinRTDByTrackedTireIdAsync(int trackedTireId)
        {
            List<double> toCompares = new List<double>();
            double? minRTD = null;
            var trackedTireInspection = await this.sqlLiteRepository.GetTrackedTireInspectionByTrackedTireId(trackedTireId);
            if (trackedTireInspection != null)
            {                
                if (trackedTireInspection.FitmentRtd1 != null)
                {
                    toCompares.Add((double)trackedTireInspection.FitmentRtd1);
                }

                if (trackedTireInspection.FitmentRtd2 != null)
                {
                    toCompares.Add((double)trackedTireInspection.FitmentRtd2);
                }

                if (trackedTireInspection.LastInspectionRtd1 != null)
                {
                    toCompares.Add((double)trackedTireInspection.LastInspectionRtd1);
                }

                if (trackedTireInspection.LastInspectionRtd2 != null)
                {
                    toCompares.Add((double)trackedTireInspection.LastInspectionRtd2);
                }

                // double.MaxValue seeds the running minimum. It is set back to null when no
                // reading was present, so callers never see the seed value.
                minRTD = double.MaxValue;
                if (toCompares.Count == 0)
                {
                    minRTD = null;
                }
                else
                {
                    foreach (double item in toCompares)
                    {
                        minRTD = Math.Min(item, (double)minRTD);
                    }
                }
            }

            return minRTD;
        }

        public async Task<bool> ForceToDeleteTrackedTireLocallyAsync(int trackedTireId)
        {
            // Local only: the repository decides what is removed, and no server call is made,
            // unlike ForceToDeleteTrackedTireOnlineAsync.
            return await this.sqlLiteRepository.ForceToDeleteTrackedTireLocallyAsync(trackedTireId);
        }

        /// <summary>
        /// The online counterpart of ForceToDeleteTrackedTireLocallyAsync, as for odometer
        /// readings: here the device's copy wins. It is sent to the server as it is, the local row
        /// is removed and the server's stored copy takes its place. False when the tire is not
        /// stored locally or the server rejects it, and then nothing local changes.
        /// </summary>
        public async Task<bool> ForceToDeleteTrackedTireOnlineAsync(int trackedTireId)
        {
            var existingTrackedTire = await this.sqlLiteRepository.GetTrackedTireByIdAsync(trackedTireId);
            if (existingTrackedTire == null)
            {
                return false;
            }

            var result = await this.httpRepository.UploadTrackedTireAsync(existingTrackedTire);
            if (result == null || result.HasError)
            {
                return false;
            }

            // The server copy is fetched by the id the upload returned before the local row is
            // removed. If that fetch gives null, the local row is still removed, nothing replaces
            // it, and the method still returns true.
            var serverTrackedTire = await this.httpRepository.GetTrackedTireById(result.Id);
            await this.sqlLiteRepository.DeleteTrackedTireAsync(existingTrackedTire.Id);
            if (serverTrackedTire != null)
            {
                await this.sqlLiteRepository.InsertOrUpdateTrackedTire(serverTrackedTire);
            }
            return true;
        }

        /// <summary>
        /// Works on the whole vehicle, not on one inspection: every fitment row and inspection
        /// stored for the inspection's vehicle is deleted, the tires are restored, and the
        /// vehicle's data is fetched again. It also returns true when the inspection id is not
        /// found. Any exception gives false, and whatever was deleted up to that point stays
        /// deleted.
        /// </summary>
        public async Task<bool> ForceToDeleteTrackedTireInspectionLocallyAsync(int trackedTireInspectionId)
        {
            bool result = true;
            try
            {
                var existingTrackedTireInspection = await sqlLiteRepository.GetTrackedTireInspectionByIdAsync(trackedTireInspectionId);

                if (existingTrackedTireInspection != null)
                {
                    var fitmentHistoryList = await sqlLiteRepository.GetTrackedTireFitmentHistoryByIndividualVehicleId(existingTrackedTireInspection.IndividualVehicleId);
                    if (fitmentHistoryList != null)
                    {
                        foreach (var item in fitmentHistoryList)
                        {
                            await sqlLiteRepository.DeleteTrackedTireFitmentHistoryLocallyAsync(item.Id);
                        }
                    }

                    var trackedTireInspectionList = await sqlLiteRepository.GetTrackedTireInspectionByIndividualVehicleId(existingTrackedTireInspection.IndividualVehicleId);
                    if (trackedTireInspectionList != null)
                    {
                        foreach (var _trackedTureInspection in trackedTireInspectionList)
                        {
                            await sqlLiteRepository.DeleteTrackedTireInspectionLocallyAsync(_trackedTureInspection.Id);
                            // Tires with a positive id are reloaded from the server. All others,
                            // including id 0, stay local with Status set to 0.
                            if (_trackedTureInspection.TrackedTireId>0)
                            {
                                var trackedTire = await httpRepository.GetTrackedTireById(_trackedTureInspection.TrackedTireId);
                                if (trackedTire != null)
                                {
                                    await sqlLiteRepository.InsertOrUpdateTrackedTire(trackedTire);
                                }
                            }
                            else
                            {
                                var trackedTire =  await sqlLiteRepository.GetTrackedTireByIdAsync(_trackedTureInspection.TrackedTireId);
                                if (trackedTire != null)
                                {
                                    trackedTire.Status = 0;
                                    await sqlLiteRepository.InsertOrUpdateTrackedTire(trackedTire);
                                }
                            }                            
                        }
                    }
                    // Tires are refreshed from the vehicle's stored stamp, but inspections and
                    // fitment rows are requested with an empty stamp instead of the stored one.
                    var _vehicleLastDownload = await sqlLiteRepository.GetLastDownloadDateTimeByUsingVehicleId(existingTrackedTireInspection.IndividualVehicleId);
                    await GetTrackedTireByVehicleIdAsync(existingTrackedTireInspection.IndividualVehicleId, _vehicleLastDownload);
                    await this.DownloadTrackedTireInspectionByVehicleIdAsync(existingTrackedTireInspection.IndividualVehicleId, string.Empty);
                    await this.DownloadTrackedTireFitmentHistoryByVehicleIdAsync(existingTrackedTireInspection.IndividualVehicleId, string.Empty);
                }

            }
            catch (Exception e)
            {
                result = false;
            }

            return result;
        }

        public async Task<Vehicle> GetVehicleById(int vehicleId)
        {
            return await sqlLiteRepository.GetVehicleById(vehicleId);
        }

        public async Task<DateTime?> GetLastDownloadDateTimeByUsingFleetId(int fleetId)
        {
            return await sqlLiteRepository.GetLastDownloadDateTimeByUsingFleetId(fleetId);
        }

        /// <summary>
        /// Method for refreshing data for offline usage
        /// </summary>
        /// <returns></returns>
        public async Task RefreshDownloadedTrackedTireModelAsync()
        {            
            // Refreshes, one after another, each fleet id the incremental-sync store returns for
            // the TrackedTire table. A fleet with no such entry is not refreshed here.
            foreach (var item in await this.incrementalSyncSqlLiteRepository.GetAllTrackedTireFleetId(Constants.GetTableName(Constants.TableName.TrackedTire)))
            {
                await this.RefreshTrackedTireModelAsync(item);
            }            
        }

        /// <summary>
        /// Nothing runs when offline. Online, reference data comes first through the fleet and
        /// vehicle services, then the per-table downloads in a fixed order, then the tirematics
        /// mapping, and finally the repository's DownSyncLogicByFleet. Any exception stops the
        /// remaining steps and is only reported to analytics, while the stamps of finished steps
        /// stay advanced.
        /// </summary>
        public async Task RefreshTrackedTireModelAsync(int fleetId)
        {          
            if (await this.platformService.IsConnectedToNetwork())
            {
                try
                {                   
                    await this.fleetService.DownloadFleetVehicleTypesAsync(fleetId);
                    await this.fleetService.DownloadFleetNewTiresAsync(fleetId);                                      
                    await this.fleetService.DownloadFleetRetreadsAsync(fleetId);
                    await this.fleetService.DownloadFleetTrackedTireStatusesByFleetIdAsync(fleetId);
                    await this._vehicleService.DownloadAllVehiclesByFleetIdAsync(fleetId);
                    await this._vehicleService.DownloadAllFleetVehicleDefaultStandardsAsync(fleetId);
                    await this.fleetService.DownloadAllVehicleStructuresAsync();

                    // Each per-table download checks the network again and keeps its own stamp, so
                    // after an interrupted run each table resumes from where it got to.
                    await this.DownloadAllOdometerReadingAsync( fleetId);
                    await this.DownloadAllTrackedTiresAsync(fleetId);                    
                    await this.DownloadAllTrackedTireInspectionAsync(fleetId);
                    await this.DownloadAllTrackedTireFitmentHistoryAsync(fleetId);
                    await this.DownloadAllTrackedTireInspectionPhotosAsync(fleetId);
                    await this.DownloadAllTrackedTireInspectionSuggestedServicesAsync(fleetId);
                    await this.DownloadAllTrackedTireRetreadedHistoryAsync(fleetId);                    
                    await this.DownloadAllTrackedTireOtherCostAsync(fleetId);
                    await this.DownloadAllTrackedTireMovementHistoryAsync(fleetId);
                    await this.DownloadAllTrackedTireRimInspectionMappingAsync(fleetId);

                    await this._vehicleService.DownloadTirematicsSensorPositionMappingByFleetIdAsync(fleetId);


                    await DownSyncLogicByFleet(fleetId);
                }
                catch (Exception exc)
                {
                    analyticsService.TrackError(exc);
                }
            }
        }

        private async Task DownSyncLogicByFleet(int fleetId)
        {
            await this.sqlLiteRepository.DownSyncLogicByFleet(fleetId);
        }

        public async Task<bool> ForceToDeleteOdoMeterReadingLocallyAsync(int Id)
        {
            // Server wins: the local reading is removed, then the server's reading for the same
            // vehicle and DateTime is fetched and stored if one comes back. The result is false
            // only when the reading is not stored locally; a null server reply leaves the reading
            // deleted and still returns true.
            bool result = true;

            OdometerReading existingOdoMeterReading = await this.sqlLiteRepository.GetOdometerReadingByIdAsync(Id);

            if (existingOdoMeterReading != null)
            {
                await this.sqlLiteRepository.DeleteOdoMeterReadingLocallyAsync(existingOdoMeterReading.Id);
                await this.GetOdometerReadingByIndividualVehicleIdAsync(existingOdoMeterReading.IndividualVehicleId, existingOdoMeterReading.DateTime);
            }
            else
            {
                result = false;
            }
            return result;
        }

        private async Task GetOdometerReadingByIndividualVehicleIdAsync(int individualVehicleId, DateTime datetime)
        {
            // The lookup is keyed on vehicle and DateTime, not on the reading's id, so the stored
            // reply can carry a different id from the row just deleted.
            OdometerReading odometerReadResult = await httpRepository.GetOdometerbyIndividualVehicleId(individualVehicleId, datetime);
            if (odometerReadResult != null)
            {
                await sqlLiteRepository.InsertOrUpdateOdometerReading(odometerReadResult);
            }
        }

        private async Task UpdateOdometerReadingByIndividualId(OdometerReading odometerReading)
        {            
            // Sends the local reading to the server's vehicle update call and stores whatever
            // comes back; a null reply stores nothing.
            odometerReading =  await httpRepository.UpdateOdometerByIndividualVehicleId(odometerReading);
            if (odometerReading != null)
            {
                await sqlLiteRepository.InsertOrUpdateOdometerReading(odometerReading);
            }
            
        }

        public async Task<bool> ForceToDeleteOdoMeterReadingOnlineAsync(int Id)
        {
            // Device wins: the local row is deleted first, its values are then sent up, and the
            // server's reply is stored. If the server returns null, the reading is gone from
            // SQLite although the method returns true.
            bool result = true;
            OdometerReading existingOdoMeterReading = await this.sqlLiteRepository.GetOdometerReadingByIdAsync(Id);

            if (existingOdoMeterReading != null)
            {
                await this.sqlLiteRepository.DeleteOdoMeterReadingLocallyAsync(existingOdoMeterReading.Id);
                await UpdateOdometerReadingByIndividualId(existingOdoMeterReading);
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Download TrackedTire photo
        /// </summary>
        /// <param name="tireId"></param>
        /// <returns></returns>
        private async Task DownloadTrackedTirePhotosAsync(int tireId)
        {
            // Files go under images/trackedtires in local storage, named after the tire id, and an
            // existing file is replaced. Example: tire 42 becomes 42.JPG and tire -3 becomes
            // -3.JPG. Null or empty bytes write nothing and leave ImagePath as it is.
            var rootFolder = FileSystem.Current.LocalStorage;
            var imageFolder = await rootFolder.CreateFolderAsync("images", CreationCollisionOption.OpenIfExists);
            var fleetsFolder = await imageFolder.CreateFolderAsync("trackedtires", CreationCollisionOption.OpenIfExists);

            var filename = string.Format(@"{0}.JPG", tireId.ToString());

            byte[] photoBytes = await this.httpRepository.DownloadTrackedTirePhotoByTireId(tireId);
            if (photoBytes != null && photoBytes.Count() > 0)
            {
                IFile file = await fleetsFolder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);

                using (var fileHandler = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                {
                    await fileHandler.WriteAsync(photoBytes, 0, photoBytes.Length);
                    // ImagePath is updated while the file stream is still open, and the tire is
                    // rewritten only when a row with this id exists.
                    var updatedVehicle = await this.sqlLiteRepository.GetTrackedTireByIdAsync(tireId);
                    if (!updatedVehicle.IsNull())
                    {
                        updatedVehicle.ImagePath = string.Format(@"{0}", file.Path);
                        await this.sqlLiteRepository.InsertOrUpdateTrackedTire(updatedVehicle);
                    }
                }
            }
        }

        /// <summary>
        /// Each Set helper reads one table's flagged rows into upSyncModel.TrackerSyncModel, which
        /// must already exist. An empty or null read leaves that property as it was rather than
        /// setting an empty list.
        /// </summary>
        private async Task SetUpdatedTrackerTiresData(UpSyncModel upSyncModel)
        {
            var updatedTrackerTires = await sqlLiteRepository.GetTrackedTireIsUpdated();
            if (updatedTrackerTires != null && updatedTrackerTires.Any())
            {
                upSyncModel.TrackerSyncModel.TrackedTires = updatedTrackerTires;
            }
        }

        private async Task SetUpdatedTrackedTireInspectionsData(UpSyncModel upSyncModel)
        {
            var updatedTrackedTireInspections = await sqlLiteRepository.GetTrackedTireInspectionIsUpdated();
            if (updatedTrackedTireInspections != null && updatedTrackedTireInspections.Any())
            {
                upSyncModel.TrackerSyncModel.TrackedTireInspections = updatedTrackedTireInspections;
            }
        }

        private async Task SetUpdatedTrackedTireFitmentHistoriesData(UpSyncModel upSyncModel)
        {
            var updatedTrackedTireFitmentHistories = await sqlLiteRepository.GetTrackedTireFitmentHistoryIsUpdated();
            if (updatedTrackedTireFitmentHistories != null && updatedTrackedTireFitmentHistories.Any())
            {
                upSyncModel.TrackerSyncModel.TrackedTireFitmentHistories = updatedTrackedTireFitmentHistories;
            }
        }

        private async Task SetUpdatedTrackedTireRetreadHistoriesData(UpSyncModel upSyncModel)
        {
            var updatedTrackedTireRetreadHistories = await sqlLiteRepository.GetTrackedTireRetreadHistoryIsUpdated();
            if (updatedTrackedTireRetreadHistories != null && updatedTrackedTireRetreadHistories.Any())
            {
                upSyncModel.TrackerSyncModel.TrackedTireRetreadHistories = updatedTrackedTireRetreadHistories;
            }
        }

        private async Task SetUpdatedTrackedTireOtherCostsData(UpSyncModel upSyncModel)
        {
            var updatedTrackedTireOtherCosts = await sqlLiteRepository.GetTrackedTireOtherCostIsUpdated();
            if (updatedTrackedTireOtherCosts != null && updatedTrackedTireOtherCosts.Any())
            {
                upSyncModel.TrackerSyncModel.TrackedTireOtherCosts = updatedTrackedTireOtherCosts;
            }
        }

        private async Task SetUpdatedTrackerOdometerData(UpSyncModel upSyncModel)
        {
            var updatedTrackerOdometers = await sqlLiteRepository.GetOdometerReadingIsUpdated();
            if (updatedTrackerOdometers != null && updatedTrackerOdometers.Any())
            {
                foreach (var item in updatedTrackerOdometers)
                {
                    // Odometer readings get DateTimeString filled here too, as in the
                    // record-by-record upload, before they go into the batch.
                    item.DateTimeString = UtcDateForIncrementalSync.ToDateString(item.DateTime);
                }
                upSyncModel.TrackerSyncModel.OdometerReadings = updatedTrackerOdometers;
            }
        }

        private async Task SetUpdatedTrackedTireInspectionPhotosData(UpSyncModel upSyncModel)
        {
            var updatedTrackedTireInspectionPhotos = await sqlLiteRepository.GetTrackedTireInspectionPhotosIsUpdated();
            if (updatedTrackedTireInspectionPhotos != null && updatedTrackedTireInspectionPhotos.Any())
            {
                upSyncModel.TrackerSyncModel.TrackedTireInspectionPhotos = updatedTrackedTireInspectionPhotos;
            }
        }

        private async Task SetUpdatedTrackedTireInspectionSuggestedServicesData(UpSyncModel upSyncModel)
        {
            var updatedTrackedTireInspectionSuggestedServices = await sqlLiteRepository.GetTrackedTireInspectionSuggestedServicesIsUpdated();
            if (updatedTrackedTireInspectionSuggestedServices != null && updatedTrackedTireInspectionSuggestedServices.Any())
            {
                upSyncModel.TrackerSyncModel.TrackedTireInspectionSuggestedServices = updatedTrackedTireInspectionSuggestedServices;
            }
        }

        private async Task SetUpdatedTrackedTireMovementHistoryData(UpSyncModel upSyncModel)
        {
            // Movement histories and rim mappings are read through inspectionService, matching how
            // they are downloaded.
            var updatedTrackedTireMovementHistory = await this.inspectionService.GetTrackedTireMovementHistoryIsUpdated();
            if (updatedTrackedTireMovementHistory != null && updatedTrackedTireMovementHistory.Any())
            {
                upSyncModel.TrackerSyncModel.TrackedTireMovementHistories = updatedTrackedTireMovementHistory;
            }
        }

        private async Task SetUpdatedTrackedTireRimInspectionMappingData(UpSyncModel upSyncModel)
        {
            var updatedTrackedTireRimInspectionMapping = await this.inspectionService.GetTrackedTireRimInspectionMappingIsUpdated();
            if (updatedTrackedTireRimInspectionMapping != null && updatedTrackedTireRimInspectionMapping.Any())
            {
                upSyncModel.TrackerSyncModel.TrackedTireRimInspectionMappings = updatedTrackedTireRimInspectionMapping;
            }
        }

        /// <summary>
        /// Fills the batch model with the down-sync log and every table's flagged rows, in a fixed
        /// order. Unlike DoSyncUpAsync, nothing is held back for failed dependencies, so every
        /// flagged row goes at once. ProcessUpSyncFailed takes the same TrackerSyncModel type to
        /// clear these flags after a failed batch.
        /// </summary>
        public async Task SetUpdateTrackerData(UpSyncModel upSyncModel)
        {
            await this.SetUpdatedDownSyncLogForTracker(upSyncModel);
            await this.SetUpdatedTrackerTiresData(upSyncModel);
            await this.SetUpdatedTrackerOdometerData(upSyncModel);
            await this.SetUpdatedTrackedTireInspectionsData(upSyncModel);
            await this.SetUpdatedTrackedTireFitmentHistoriesData(upSyncModel);
            await this.SetUpdatedTrackedTireRetreadHistoriesData(upSyncModel);
            await this.SetUpdatedTrackedTireOtherCostsData(upSyncModel);            
            await this.SetUpdatedTrackedTireInspectionPhotosData(upSyncModel);
            await this.SetUpdatedTrackedTireInspectionSuggestedServicesData(upSyncModel);
            await this.SetUpdatedTrackedTireMovementHistoryData(upSyncModel);
            await this.SetUpdatedTrackedTireRimInspectionMappingData(upSyncModel);
        }

        private async Task SetUpdatedDownSyncLogForTracker(UpSyncModel upSyncModel)
        {
            // The per-table stamps stored for the tracker go along with the batch, and only when
            // at least one exists.
            var downSyncLogs = await sqlLiteRepository.GetLastDownloadDateTimeForTracker();
            if (downSyncLogs != null && downSyncLogs.Count > 0)
            {
                upSyncModel.TrackerSyncModel.DownSyncLogs = downSyncLogs;
            }
        }

        //This method need to execute after the TrackedTires and TrackedTireInspections and odometerReadings syncup.
        //Since syncup reques models refers one of each other.
        public async Task DoProcessUpSyncResponse(TrackerSyncResponseModel trackerSyncResponseModel)
        {
            // Handles a batch response in this order: odometer readings, then inspections per
            // tire, then tire flags, then DeleteTrackerLocalRecords. A full refresh of all
            // downloaded fleets follows in every case.
            if (trackerSyncResponseModel != null)
            {
                // Read once for the whole response; when the new photo sync is on, no UnSyncPhoto
                // entries are queued.
                bool _isNewPhotoSync = await this._accountService.IsNewPhotoSync();

                if (trackerSyncResponseModel.OdometerReadingResponseModels != null && trackerSyncResponseModel.OdometerReadingResponseModels.Any())
                {
                    // Accepted odometer readings are swapped for the server's model before any
                    // inspection is handled.
                    await this.ProcessOdometerResponsesData(trackerSyncResponseModel.OdometerReadingResponseModels);
                }

                if (trackerSyncResponseModel.TrackedTireInspectionResponseModels != null && trackerSyncResponseModel.TrackedTireInspectionResponseModels.Any())
                {
                    foreach (var inspectionResponse in trackerSyncResponseModel.TrackedTireInspectionResponseModels)
                    {
                        if (inspectionResponse.IsSuccess)
                        {
                            // Here the tracker result's OriginalId is used as the local tire id
                            // for the lookup, while the UnSyncPhoto below uses the result's Id.
                            var syncedData = await this.GetTrackedTireByIdAsync(inspectionResponse.TrackerInspectionResultModel.OriginalId);

                            foreach (var inspectionResult in inspectionResponse.TrackerInspectionResultModel.TrackedTireInspectionResult)
                            {
                                // Only clean inspection results with a positive OriginalId get
                                // IsUpdated cleared. Results with errors or non-positive ids leave
                                // their inspections flagged.
                                if (!inspectionResult.HasError && inspectionResult.OriginalId > 0)
                                {
                                    var inspection = await this.GetTrackedTireInspectionByIdAsync(inspectionResult.OriginalId);
                                    if (inspection != null)
                                    {
                                        inspection.IsUpdated = false;
                                        await this.sqlLiteRepository.InsertOrUpdateTrackedTireInspection(new List<TrackedTireInspection> { inspection });
                                    }
                                }
                            }

                            // On the older photo route, a tire with a local image is queued for
                            // upload against the server id from the result.
                            if (!_isNewPhotoSync && syncedData != null && !string.IsNullOrEmpty(syncedData.ImagePath))
                            {
                                var unSyncPhoto = new UnSyncPhoto()
                                {
                                    IsUpdated = true,
                                    TableName = Constants.TableName.TrackedTire,
                                    RecordId = inspectionResponse.TrackerInspectionResultModel.Id.ToString(),
                                    ImagePath = syncedData.ImagePath,
                                    CreateDateTime = DateTime.UtcNow
                                };

                                await this.unSyncPhotoService.SaveUnSyncPhotoAsync(unSyncPhoto);
                            }

                            if (inspectionResponse.TrackerInspectionResultModel != null && inspectionResponse.TrackerInspectionResultModel.TrackedTireInspectionPhotoResultModels != null && inspectionResponse.TrackerInspectionResultModel.TrackedTireInspectionPhotoResultModels.Any())
                            {
                                foreach (var _result in inspectionResponse.TrackerInspectionResultModel.TrackedTireInspectionPhotoResultModels)
                                {
                                    if (_result.IsSuccess)
                                    {
                                        // Photo rows are found by their local id and then take the
                                        // server id and fitment history id. If the path changed
                                        // and the older photo route is active, the file is queued.
                                        // The delete is keyed on the id just assigned, and the
                                        // photo is then inserted with both flags cleared.
                                        var _trackedTireInspectionPhoto = await this.GetTrackedTireInspectionPhotoAsync(_result.LocalRecordId);
                                        if (_trackedTireInspectionPhoto != null)
                                        {
                                            _trackedTireInspectionPhoto.Id = _result.TrackedTireInspectionPhoto.Id;
                                            _trackedTireInspectionPhoto.TrackedTireFitmentHistoryId = _result.TrackedTireInspectionPhoto.TrackedTireFitmentHistoryId;

                                            if (!_isNewPhotoSync && _trackedTireInspectionPhoto.IsPhotoPathUpdated)
                                            {
                                                var unSyncPhoto = new UnSyncPhoto()
                                                {
                                                    IsUpdated = true,
                                                    TableName = Constants.TableName.TrackedTireInspectionPhoto,
                                                    RecordId = _result.TrackedTireInspectionPhoto.Id.ToString(),
                                                    ImagePath = _trackedTireInspectionPhoto.PhotoPath,
                                                    CreateDateTime = DateTime.UtcNow
                                                };

                                                await this.unSyncPhotoService.SaveUnSyncPhotoAsync(unSyncPhoto);
                                            }

                                            _trackedTireInspectionPhoto.IsUpdated = false;
                                            _trackedTireInspectionPhoto.IsPhotoPathUpdated = false;

                                            await this.DeleteTrackedTireInspectionPhotoAsync(_trackedTireInspectionPhoto.Id);
                                            await this.InsertTrackedTireInspectionPhotoAsync(_trackedTireInspectionPhoto);
                                        }
                                    }
                                }
                            }

                            // The tire's flag is cleared last, after its inspections and photos
                            // have been handled.
                            if (syncedData != null)
                            {
                                syncedData.IsUpdated = false;
                                await this.sqlLiteRepository.InsertOrUpdateTrackedTire(syncedData);
                            }
                        }
                    }
                }

                if (trackerSyncResponseModel.TrackedTireResponseModels != null && trackerSyncResponseModel.TrackedTireResponseModels.Any())
                {
                    var trackedTireResponseModels = trackerSyncResponseModel.TrackedTireResponseModels;
                    foreach (var trackedTireResponse in trackedTireResponseModels)
                    {
                        if (trackedTireResponse.IsSuccess)
                        {
                            // Tire responses are matched by LocalRecordId. Only successful ones
                            // clear IsUpdated; failed ones stay flagged for the next sync.
                            var trackedTire = await this.GetTrackedTireByIdAsync(trackedTireResponse.LocalRecordId);
                            if (trackedTire != null)
                            {
                                trackedTire.IsUpdated = false;
                                await sqlLiteRepository.InsertOrUpdateTrackedTire(trackedTire);
                            }
                        }
                    }
                }

                // Runs after all the flags above have been cleared. The same call also opens
                // ProcessUpSyncFailed.
                await sqlLiteRepository.DeleteTrackerLocalRecords();
            }

            // Runs even when the response is null, so every downloaded fleet is pulled again after
            // any batch response handled here.
            await this.RefreshDownloadedTrackedTireModelAsync();
        }        

        private async Task<TrackedTireInspectionPhoto> GetTrackedTireInspectionPhotoAsync(int id)
        {
            return await this.sqlLiteRepository.GetTrackedTireInspectionPhotoAsync(id);
        }

        private async Task<bool> DeleteTrackedTireInspectionPhotoAsync(int id)
        {
            return await this.sqlLiteRepository.DeleteTrackedTireInspectionPhotoAsync(id);
        }

        private async Task<bool> InsertTrackedTireInspectionPhotoAsync(TrackedTireInspectionPhoto inspectionPhoto)
        {
            return await this.sqlLiteRepository.InsertTrackedTireInspectionPhotoAsync(inspectionPhoto);
        }

        private async Task ProcessOdometerResponsesData(List<OdometerReadingResponseModel> odometerReadingResponseModels)
        {
            foreach (var odometerReadingResponse in odometerReadingResponseModels)
            {
                // A reading counts as processed only if the server accepted it and the local row
                // under LocalRecordId was actually deleted. Only then is the server's model saved
                // with IsUpdated cleared, so a missing local row means nothing is saved.
                bool isProcessed = odometerReadingResponse.IsSuccess;
                if (isProcessed)
                {
                    isProcessed = await this.sqlLiteRepository.DeleteOdoMeterReadingLocallyAsync(odometerReadingResponse.LocalRecordId) > 0;
                }
                if (isProcessed)
                {
                    odometerReadingResponse.odometerReadingModel.IsUpdated = false;
                    await this.sqlLiteRepository.SaveOdoMeterReadingLocallyAsync(odometerReadingResponse.odometerReadingModel);
                }
            }
        }

        /// <summary>
        /// Unlike the tire photo upload, a null or empty path returns false without a server call,
        /// and a path that finds no file throws FileNotFoundException instead of returning false.
        /// </summary>
        [Obsolete("This functionality will remove after new photo sync implementation")]
        public async Task<bool> UploadTrackedTireInspectionPhotoAsync(int inspectionPhotoId,string path)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(path))
            {                
                var file = await FileSystem.Current.GetFileFromPathAsync(path);
                if (file != null)
                {
                    Stream fileHandler = await file.OpenAsync(PCLStorage.FileAccess.Read);
                    result = await this.httpRepository.UploadTrackedTireInspectionPhotoAsync(inspectionPhotoId, file.Name, fileHandler);
                }
                else
                {
                    throw new FileNotFoundException();
                }                
            }            
            return result;
        }

        /// <summary>
        /// Undoes a failed batch. Rows with negative ids are deleted, and other rows have IsUpdated
        /// cleared and are saved back, so they no longer count as pending. A null model does
        /// nothing, not even DeleteTrackerLocalRecords.
        /// </summary>
        public async Task ProcessUpSyncFailed(TrackerSyncModel trackerSyncModel)
        {
            if (trackerSyncModel == null)
            {
                return;
            }

            // DeleteTrackerLocalRecords runs before any per-table step, the same call
            // DoProcessUpSyncResponse makes at its end.
            await sqlLiteRepository.DeleteTrackerLocalRecords();

            if (trackerSyncModel.TrackedTires != null)
            {
                foreach (var item in trackerSyncModel.TrackedTires)
                {
                    if (item.Id < 0)
                    {
                        await sqlLiteRepository.DeleteTrackedTireAsync(item.Id);
                    }
                    else
                    {
                        item.IsUpdated = false;
                        await sqlLiteRepository.SaveTrackedTireLocallyAsync(item);
                    }
                }
            }

            if (trackerSyncModel.OdometerReadings != null)
            {
                foreach (var item in trackerSyncModel.OdometerReadings)
                {
                    if (item.Id < 0)
                    {
                        await sqlLiteRepository.DeleteOdoMeterReadingLocallyAsync(item.Id);
                    }
                    else
                    {
                        item.IsUpdated = false;
                        await sqlLiteRepository.SaveOdoMeterReadingLocallyAsync(item);
                    }
                }
            }

            if (trackerSyncModel.TrackedTireInspections != null)
            {
                foreach (var item in trackerSyncModel.TrackedTireInspections)
                {
                    if (item.Id < 0)
                    {
                        await sqlLiteRepository.DeleteTrackedTireInspectionLocallyAsync(item.Id);
                    }
                    else
                    {
                        var tireInspectionList= new List<TrackedTireInspection>();
                        item.IsUpdated = false;
                        tireInspectionList.Add(item);
                        await sqlLiteRepository.InsertOrUpdateTrackedTireInspection(tireInspectionList);
                    }
                }
            }

            if (trackerSyncModel.TrackedTireFitmentHistories != null)
            {
                foreach (var item in trackerSyncModel.TrackedTireFitmentHistories)
                {
                    if (item.Id < 0)
                    {
                        await sqlLiteRepository.DeleteTrackedTireFitmentHistoryLocallyAsync(item.Id);
                    }
                    else
                    {
                        item.IsUpdated = false;
                        await sqlLiteRepository.SaveTrackedTireFitmentHistoryLocallyAsync(item);
                    }
                }
            }

            if (trackerSyncModel.TrackedTireRetreadHistories != null)
            {
                foreach (var item in trackerSyncModel.TrackedTireRetreadHistories)
                {
                    if (item.Id < 0)
                    {
                        await sqlLiteRepository.DeleteTrackedTireRetreadHistoryLocallyAsync(item.Id);
                    }
                    else
                    {
                        item.IsUpdated = false;
                        await sqlLiteRepository.SaveTrackedTireRetreadHistoryLocallyAsync(item);
                    }
                }
            }

            if (trackerSyncModel.TrackedTireInspectionPhotos != null)
            {
                foreach (var item in trackerSyncModel.TrackedTireInspectionPhotos)
                {
                    if (item.Id < 0)
                    {
                        await sqlLiteRepository.DeleteTrackedTireInspectionPhotoAsync(item.Id);
                    }
                    else
                    {
                        var tireInspectionPhoto = new List<TrackedTireInspectionPhoto>();
                        item.IsUpdated = false;
                        tireInspectionPhoto.Add(item);
                        await sqlLiteRepository.InsertOrUpdateTrackedTireInspectionPhotos(tireInspectionPhoto);
                    }
                }
            }

            if (trackerSyncModel.TrackedTireInspectionSuggestedServices != null)
            {
                foreach (var item in trackerSyncModel.TrackedTireInspectionSuggestedServices)
                {
                    // Suggested services, movement histories and rim mappings handle only positive
                    // ids, so their rows with ids of zero or below stay untouched. In the lists
                    // above, an id of 0 is saved back as an existing row.
                    if (item.Id > 0)
                    {
                        var tireInspectionSuggestedService = new List<TrackedTireInspectionSuggestedService>();
                        item.IsUpdated = false;
                        tireInspectionSuggestedService.Add(item);
                        await sqlLiteRepository.InsertOrUpdateTrackedTireInspectionSuggestedServices(tireInspectionSuggestedService);
                    }
                }
            }

            if (trackerSyncModel.TrackedTireMovementHistories != null)
            {
                foreach (var item in trackerSyncModel.TrackedTireMovementHistories)
                {
                    if (item.Id > 0)
                    {
                        item.IsUpdated = false;
                        // Movement histories and rim mappings are written straight to
                        // sqlLiteRepository here, while downloads write them through
                        // inspectionService.
                        await this.sqlLiteRepository.InsertOrUpdateTrackedTireMovementHistory(item);
                    }
                }
            }

            if (trackerSyncModel.TrackedTireRimInspectionMappings != null)
            {
                foreach (var item in trackerSyncModel.TrackedTireRimInspectionMappings)
                {
                    if (item.Id > 0)
                    {
                        item.IsUpdated = false;
                        await this.sqlLiteRepository.InsertOrUpdateTrackedTireRimInspectionMapping(item);
                    }
                }
            }
        }
    }
}
