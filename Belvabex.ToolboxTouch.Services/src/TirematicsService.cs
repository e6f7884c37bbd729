/*
 * Keeps a local SQLite copy of tire sensor data in step with a remote HTTP service and serves
 * reads and edits from that local copy. For solutions, solution devices, fleet sensors and fleet
 * depot solutions, a stored last-download marker decides between a full fetch and an incremental
 * one. The marker is updated only after the downloaded rows are saved, so a failed save leaves the
 * old marker in place. Local changes are gathered into an UpSyncModel for upload. Server replies
 * then replace each local row with the server's copy. Vehicle lists and task details go straight
 * to the HTTP repository without touching the local store.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using System.Linq;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Data;

namespace Belvabex.ToolboxTouch.Services
{
    public class TirematicsService : ITirematicsService
    {

        /// <summary>
        /// Holds two kinds of last-download marker: one per table name and one per fleet id plus
        /// table name.
        /// </summary>
        private readonly IIncrementalSyncSqlLiteRepository incrementalSyncSqlLiteRepository;
        private readonly ITirematicsHttpRepository tirematicsHttpRepository;
        private readonly ITirematicsSqlLiteRepository tirematicsSqlLiteRepository;
        /// <summary>
        /// Used only to stamp the current user's name as ResolvedBy when task details are sent.
        /// </summary>
        private readonly IAccountService accountService;


        public TirematicsService(
            IIncrementalSyncSqlLiteRepository incrementalSyncSqlLiteRepository,
            ITirematicsHttpRepository tirematicsHttpRepository,
            ITirematicsSqlLiteRepository tirematicsSqlLiteRepository,
            IAccountService accountService)
        {
            this.incrementalSyncSqlLiteRepository = incrementalSyncSqlLiteRepository;
            this.tirematicsHttpRepository = tirematicsHttpRepository;
            this.tirematicsSqlLiteRepository = tirematicsSqlLiteRepository;
            this.accountService = accountService;
        }

        public async Task DownloadTirematicsSolutionsAsync()
        {
            // A null, empty or whitespace marker counts as no earlier sync, and the next step does
            // a full download.
            string lastDownloadIndicator = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.TirematicsSolution));

            bool hasIncrementalSyncRecord = !string.IsNullOrWhiteSpace(lastDownloadIndicator);

            List<TirematicsSolution> tirematicsSolutions;

            // With a marker, only changes since that marker are fetched. Without one, only active
            // solutions are fetched.
            if (hasIncrementalSyncRecord)
            {
                tirematicsSolutions = await tirematicsHttpRepository.DownloadTirematicsSolutionsAsync(lastDownloadIndicator);
            }
            else
            {
                tirematicsSolutions = await tirematicsHttpRepository.DownloadActiveTirematicsSolutionsAsync();
            }

            // The second argument is true after the active-only full download and false after an
            // incremental one, so the repository can tell the two cases apart.
            await tirematicsSqlLiteRepository.SaveTirematicsSolutionsAsync(tirematicsSolutions, !hasIncrementalSyncRecord);
            // This runs only if the save did not throw. If the save fails, the old marker stays
            // and the next call fetches the same range again. The value stored for a null argument
            // is chosen by the repository.
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.TirematicsSolution), null);
        }

        public async Task DownloadTirematicsSolutionDevicesAsync()
        {
            // Same full-or-incremental flow as for solutions, keyed on the solution device table.
            string lastDownloadIndicator = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(Constants.GetTableName(Constants.TableName.TirematicsSolutionDevice));
            bool hasIncrementalSyncRecord = !string.IsNullOrWhiteSpace(lastDownloadIndicator);

            List<TirematicsSolutionDevice> tirematicsSolutionDevices;

            if (hasIncrementalSyncRecord)
            {
                tirematicsSolutionDevices = await tirematicsHttpRepository.DownloadTirematicsSolutionDevicesAsync(lastDownloadIndicator);
            }
            else
            {
                tirematicsSolutionDevices = await tirematicsHttpRepository.DownloadActiveTirematicsSolutionDevicesAsync();
            }

            await tirematicsSqlLiteRepository.SaveTirematicsSolutionDevicesAsync(tirematicsSolutionDevices, !hasIncrementalSyncRecord);
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.TirematicsSolutionDevice), null);
        }

        public async Task DownloadFleetDepotSolutionsByUserFavourite()
        {
            // Favourite downloads keep no marker, so every call fetches and saves the whole
            // favourite set.
            var fleetDepotSolutions = await tirematicsHttpRepository.DownloadFleetDepotSolutionsByUserFavourite();
            await tirematicsSqlLiteRepository.SaveFleetDepotSolutionsAsync(fleetDepotSolutions);
        }

        public async Task DownloadTirematicsSensorsByUserFavourite()
        {
            var tirematicsSensors = await tirematicsHttpRepository.DownloadTirematicsSensorsByUserFavourite();
            await tirematicsSqlLiteRepository.SaveTirematicsSensorsAsync(tirematicsSensors);
        }

        public async Task DownloadTirematicsSensorsByFleetId(int fleetId)
        {
            // Markers here are kept per fleet, so each fleet syncs on its own schedule.
            var lastDownloadIndicator = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TirematicsSensor));

            // Blank markers are turned into null so the HTTP repository sees one "no marker"
            // value.
            if (string.IsNullOrWhiteSpace(lastDownloadIndicator))
            {
                lastDownloadIndicator = null;
            }

            var response = await tirematicsHttpRepository.DownloadTirematicsSensorsByFleetId(fleetId, lastDownloadIndicator);
            await tirematicsSqlLiteRepository.SaveTirematicsSensorsAsync(response);
            // The per-fleet marker is updated after the save, matching the table-level methods
            // above.
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.TirematicsSensor));
        }

        public async Task DownloadFleetDepotSolutionsByFleetId(int fleetId)
        {
            // Same per-fleet marker flow as for sensors, under the fleet depot solution table
            // name.
            var lastDownloadIndicator = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.FleetDepotSolution));

            if (string.IsNullOrWhiteSpace(lastDownloadIndicator))
            {
                lastDownloadIndicator = null;
            }

            var response = await tirematicsHttpRepository.DownloadFleetDepotSolutionsByFleetId(fleetId, lastDownloadIndicator);
            await tirematicsSqlLiteRepository.SaveFleetDepotSolutionsAsync(response);
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.FleetDepotSolution));
        }

        public async Task<List<TirematicsSensor>> GetInStockTirematicsSensors(int fleetId)
        {
            return await tirematicsSqlLiteRepository.GetInStockTirematicsSensors(fleetId);
        }

        /// <summary>
        /// Loads all sensors for the fleet and filters in memory. Both IDs are upper-cased, so
        /// "ab12" matches "AB12". Returns the first match, or null if there is none. A null
        /// sensorId, or a stored sensor with a null SensorId, throws inside the filter.
        /// </summary>
        public async Task<TirematicsSensor> GetActiveTirematicsSensor(string sensorId, int fleetId)
        {
            var sensors = await tirematicsSqlLiteRepository.GetTirematicsSensors(fleetId);

            return sensors.Where(s => s.SensorId.ToUpper() == sensorId.ToUpper()).FirstOrDefault();
        }

        public async Task UpdateTirematicsSensor(TirematicsSensor tirematicsSensor)
        {
            await tirematicsSqlLiteRepository.UpdateTirematicsSensor(tirematicsSensor);
        }

        public async Task<TirematicsSensor> GetTirematicsSensor(int id)
        {
            return await tirematicsSqlLiteRepository.GetTirematicsSensor(id);
        }

        public async Task<TirematicsSensorPositionMapping> GetActiveTirematicsSensorPositionMappingBySensorId(int tirematicsSensorId)
        {
            return await tirematicsSqlLiteRepository.GetActiveTirematicsSensorPositionMapping(tirematicsSensorId);
        }

        public async Task<TirematicsSensorPositionMapping> GetTirematicsSensorPositionMappingByVehicleAndMountingPosition(int individualVehicleId, string mountingPositionCode)
        {
            return await tirematicsSqlLiteRepository.GetTirematicsSensorPositionMappingByVehicleAndMountingPosition(individualVehicleId, mountingPositionCode);
        }

        public async Task<(string, string)> GetSensorMappedVehiclePositionInfo(string sensorId)
        {
            return await tirematicsSqlLiteRepository.GetSensorMappedVehiclePositionInfo(sensorId);
        }

        public async Task<int> DeleteTirematicsSensorPositionMapping(TirematicsSensorPositionMapping sensorMapping)
        {
            return await tirematicsSqlLiteRepository.DeleteTirematicsSensorPositionMapping(sensorMapping);
        }

        public async Task UpdateTirematicsSensorPositionMapping(TirematicsSensorPositionMapping sensorMapping)
        {
            await tirematicsSqlLiteRepository.UpdateTirematicsSensorPositionMapping(sensorMapping);
        }

        public async Task<List<TirematicsSolution>> GetActiveTirematicsSolution(int depotId)
        {
            return await tirematicsSqlLiteRepository.GetActiveTirematicsSolution(depotId);
        }

        public async Task<TirematicsSolutionDevice> GetTirematicsSolutionDevice(int tirematicsSolutionId)
        {
            return await tirematicsSqlLiteRepository.GetTirematicsSolutionDevice(tirematicsSolutionId);
        }

        /// <summary>
        /// The ID for a new local sensor comes from the repository, so callers should get it just
        /// before inserting.
        /// </summary>
        public async Task<int> GetNextNewTirematicsSensorId()
        {
            return await tirematicsSqlLiteRepository.GetNextNewTirematicsSensorId();
        }

        public async Task InsertTirematicsSensor(TirematicsSensor tirematicsSensor)
        {
            await tirematicsSqlLiteRepository.InsertTirematicsSensor(tirematicsSensor);
        }

        /// <summary>
        /// Overload that finds the sensor by vehicle and mounting position in the SQLite query
        /// instead of filtering in memory.
        /// </summary>
        public async Task<TirematicsSensor> GetActiveTirematicsSensor(int individualVehicleId, string mountingPositionCode)
        {
            return await tirematicsSqlLiteRepository.GetActiveTirematicsSensor(individualVehicleId, mountingPositionCode);


        }

        /// <summary>
        /// Fills the upload payload with locally changed rows. upSyncModel.TMSensorSyncModel must
        /// already exist. A list is assigned only when it has items, so an empty result leaves
        /// whatever the payload already held.
        /// </summary>
        public async Task SetUpdatedTirematicsData(UpSyncModel upSyncModel)
        {

            var updatedTirematicsSensors = await tirematicsSqlLiteRepository.GetUpdatedTirematicsSensors();
            var updatedTirematicsSensorPositionMappings = await tirematicsSqlLiteRepository.GetUpdatedTirematicsSensorPositionMappings();

            if (updatedTirematicsSensors.Any())
            {
                upSyncModel.TMSensorSyncModel.TirematicsSensors = updatedTirematicsSensors;
            }

            if (updatedTirematicsSensorPositionMappings.Any())
            {
                upSyncModel.TMSensorSyncModel.TirematicsSensorPositionMappings = updatedTirematicsSensorPositionMappings;
            }
        }

        public async Task<List<TirematicsSensorPositionMapping>> GetUpdatedTirematicsSensorPositionMappings()
        {
            return await tirematicsSqlLiteRepository.GetUpdatedTirematicsSensorPositionMappings();
        }

        /// <summary>
        /// Lets callers check a single vehicle for pending mapping changes before starting an
        /// upload.
        /// </summary>
        public async Task<bool> IsTirematicsSensorMappingSyncUpRequired(int individualVehicleId)
        {
            return await tirematicsSqlLiteRepository.IsTirematicsSensorMappingSyncUpRequired(individualVehicleId);
        }

        /// <summary>
        /// A null response, or a null or empty list, skips that part. Sensors are processed before
        /// mappings.
        /// </summary>
        public async Task DoProcessUpSyncResponse(TMSensorSyncResponseModel tMSensorSyncResponseModel)
        {
            if (tMSensorSyncResponseModel?.TirematicsSensorResponses?.Any() == true)
            {
                await ProcessTirematicsSensorResponseData(tMSensorSyncResponseModel.TirematicsSensorResponses);
            }

            if (tMSensorSyncResponseModel?.TirematicsSensorPositionMappingResponses?.Any() == true)
            {
                await ProcessTirematicsSensorPositionMappingResponseData(tMSensorSyncResponseModel.TirematicsSensorPositionMappingResponses);
            }
        }

        public async Task DownloadTirematicsSensorsByIndividualVehicleId(int individualVehicleId)
        {
            // No marker is used here, so every call downloads the vehicle's full sensor set.
            var tirematicsSensors = await tirematicsHttpRepository.DownloadTirematicsSensorsByIndividualVehicleId(individualVehicleId);

            await tirematicsSqlLiteRepository.SaveTirematicsSensorsAsync(tirematicsSensors);
        }

        /// <summary>
        /// Handles each sensor reply one at a time. Failed replies are skipped, so their local rows
        /// stay unchanged.
        /// </summary>
        private async Task ProcessTirematicsSensorResponseData(List<TirematicsSensorResponseModel> tirematicsSensorResponses)
        {

            foreach (var tirematicsSensorResponse in tirematicsSensorResponses)
            {
                if (tirematicsSensorResponse.IsSuccess)
                {
                    // The local row is found by LocalRecordId, the ID the device used when
                    // uploading. The server's copy is inserted only if this delete reports
                    // success.
                    var status = await tirematicsSqlLiteRepository.DeleteTirematicsSensor(tirematicsSensorResponse.LocalRecordId);

                    if (status==true)
                    {
                        // If the server returns a row marked IsDeleted, or no row at all, the
                        // local row is removed and nothing replaces it. For example, success with
                        // IsDeleted true leaves the sensor gone locally.
                        if (tirematicsSensorResponse.TirematicsSensorModel != null &&
                            tirematicsSensorResponse.TirematicsSensorModel.IsDeleted == false)
                        {
                            await tirematicsSqlLiteRepository.InsertTirematicsSensor(tirematicsSensorResponse.TirematicsSensorModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same delete-then-reinsert rule as for sensors, applied to sensor position mappings.
        /// </summary>
        private async Task ProcessTirematicsSensorPositionMappingResponseData(List<TirematicsSensorPositionMappingResponseModel> tirematicsSensorPositionMappingResponses)
        {
            foreach (var sensorPositionMappingResponse in tirematicsSensorPositionMappingResponses)
            {
                if (sensorPositionMappingResponse.IsSuccess)
                {
                    // The delete is matched on the response's LocalRecordId, and reinsertion
                    // depends on it returning true.
                    var status = await tirematicsSqlLiteRepository.DeleteTirematicsSensorPositionMapping(sensorPositionMappingResponse.LocalRecordId);

                    if (status==true)
                    {
                        // A null or IsDeleted mapping from the server means the mapping ends up
                        // removed locally.
                        if (sensorPositionMappingResponse.TirematicsSensorPositionMappingModel != null &&
                            sensorPositionMappingResponse.TirematicsSensorPositionMappingModel.IsDeleted == false)
                        {
                            await tirematicsSqlLiteRepository.InsertTirematicsSensorPositionMapping(sensorPositionMappingResponse.TirematicsSensorPositionMappingModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Goes straight to the HTTP repository, so it needs a connection and nothing is cached.
        /// </summary>
        public Task<List<TirematicsVehicleEntity>> GetTirematicsVehicleList(TirematicsVehicleListSearchRequest search)
        {
            return tirematicsHttpRepository.GetTirematicsVehicleList(search);
        }

        /// <summary>
        /// Live read from the server for one vehicle in one fleet depot.
        /// </summary>
        public Task<TirematicsTaskDetail> GetTirematicsTaskDetail(int fleetDepotId, int individualVehicleId)
        {
            return tirematicsHttpRepository.GetTirematicsTaskDetail(fleetDepotId, individualVehicleId);
        }

        /// <summary>
        /// Builds one update model for each fixed task in each position. Tasks that are not fixed
        /// are dropped. For example, two positions with three and one fixed tasks give four models.
        /// With no fixed tasks, an empty list is still sent.
        /// </summary>
        public Task<bool> UpdateTirematicsTaskDetail(TirematicsTaskDetail tirematicsTaskDetail)
        {
            // The IDs are turned into strings once and shared by every model.
            var vehicleID = tirematicsTaskDetail.VehicleId.ToString();
            var fleetLocationID = tirematicsTaskDetail.FleetLocationId.ToString();

            // ResolvedDate is taken per model as UTC in round-trip "O" format while ToList runs.
            // accountService.CurrentUser must be non-null, or building the list throws.
            var models = tirematicsTaskDetail
                .PositionTaskDetails
                .SelectMany(ptd => ptd.TaskDetails
                .Where(x => x.IsFixed)
                .Select(td => new UpdateTirematicsTaskModel
                {
                    VehicleId = vehicleID,
                    FleetLocationId = fleetLocationID,

                    UserPredictiveTaskFeedback = td.UserPredictiveTaskFeedback,
                    ResolvedDate = DateTime.UtcNow.ToString("O"),
                    ResolvedBy = accountService.CurrentUser.UserName,
                    MountingPosition = ptd.MountPosition,
                    SensorId = ptd.SensorId,

                    TaskCode = td.TaskCode
                })).ToList();
            return tirematicsHttpRepository.UpdateTirematicsTaskDetail(models);
        }

        /// <summary>
        /// Reads from the local store, so results reflect the last sync plus unsent local edits.
        /// </summary>
        public Task<List<VehicleMappedTirematicsSensorModel>> GetTirematicSensorsForSelection(int fleetId)
        {
            return tirematicsSqlLiteRepository.GetTirematicsSensorsForSelection(fleetId);
        }
    }
}
