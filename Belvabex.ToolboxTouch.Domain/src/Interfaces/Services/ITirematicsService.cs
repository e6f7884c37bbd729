/*
 * Declares the contract for tirematics solutions, solution devices, sensors and sensor position
 * mappings, plus vehicle lists and task details. Download members take a fleet id, vehicle id or
 * no filter and return no data, so the Get members read the results afterwards. Local changes go
 * into an UpSyncModel through SetUpdatedTirematicsData, and DoProcessUpSyncResponse takes a
 * TMSensorSyncResponseModel.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface ITirematicsService
    {
        Task DownloadTirematicsSolutionsAsync();
        Task DownloadTirematicsSolutionDevicesAsync();
        Task DownloadFleetDepotSolutionsByUserFavourite();
        Task DownloadTirematicsSensorsByUserFavourite();
        Task DownloadTirematicsSensorsByFleetId(int fleetId);
        Task DownloadTirematicsSensorsByIndividualVehicleId(int individualVehicleId);
        Task DownloadFleetDepotSolutionsByFleetId(int fleetId);
        Task<List<TirematicsSensor>> GetInStockTirematicsSensors(int fleetId);

        /// <summary>
        /// Overloaded with the version below: this one takes a string sensor id and fleet id, the
        /// other a vehicle id and mounting position code.
        /// </summary>
        Task<TirematicsSensor> GetActiveTirematicsSensor(string sensorId, int fleetId);

        Task UpdateTirematicsSensor(TirematicsSensor tirematicsSensor);
        Task<TirematicsSensor> GetTirematicsSensor(int id);
        Task<TirematicsSensorPositionMapping> GetActiveTirematicsSensorPositionMappingBySensorId(int tirematicsSensorId);
        /// <summary>
        /// Matches on vehicle and mounting position code together.
        /// </summary>
        Task<TirematicsSensorPositionMapping> GetTirematicsSensorPositionMappingByVehicleAndMountingPosition(int individualVehicleId, string mountingPositionCode);

        /// <summary>
        /// Returns two unnamed strings, so callers must know their meaning by position.
        /// </summary>
        Task<(string, string)> GetSensorMappedVehiclePositionInfo(string sensorId);

        /// <summary>
        /// Returns an int, while the update member below returns nothing.
        /// </summary>
        Task<int> DeleteTirematicsSensorPositionMapping(TirematicsSensorPositionMapping sensorMapping);

        Task UpdateTirematicsSensorPositionMapping(TirematicsSensorPositionMapping sensorMapping);

        Task<List<TirematicsSolution>> GetActiveTirematicsSolution(int depotId);

        Task<TirematicsSolutionDevice> GetTirematicsSolutionDevice(int tirematicsSolutionId);

        /// <summary>
        /// Gives the id for a new sensor before InsertTirematicsSensor stores it.
        /// </summary>
        Task<int> GetNextNewTirematicsSensorId();

        Task InsertTirematicsSensor(TirematicsSensor tirematicsSensor);

        Task<TirematicsSensor> GetActiveTirematicsSensor(int individualVehicleId, string mountingPositionCode);

        Task SetUpdatedTirematicsData(UpSyncModel upSyncModel);

        Task DoProcessUpSyncResponse(TMSensorSyncResponseModel tMSensorSyncResponseModel);

        Task<List<TirematicsSensorPositionMapping>> GetUpdatedTirematicsSensorPositionMappings();

        /// <summary>
        /// Checks one vehicle's mappings only, not the whole fleet.
        /// </summary>
        Task<bool> IsTirematicsSensorMappingSyncUpRequired(int individualVehicleId);

        Task<List<TirematicsVehicleEntity>> GetTirematicsVehicleList(TirematicsVehicleListSearchRequest search);

        Task<TirematicsTaskDetail> GetTirematicsTaskDetail(int fleetDepotId, int individualVehicleId);

        /// <summary>
        /// Reports a bool, unlike UpdateTirematicsSensor, which returns nothing.
        /// </summary>
        Task<bool> UpdateTirematicsTaskDetail(TirematicsTaskDetail tirematicsTaskDetail);

        Task<List<VehicleMappedTirematicsSensorModel>> GetTirematicSensorsForSelection(int fleetId);
    }
}
