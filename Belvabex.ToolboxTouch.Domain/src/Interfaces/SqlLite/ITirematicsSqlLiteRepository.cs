/*
 * Declares local storage for Tirematics solutions and their devices, fleet depot solutions,
 * sensors, and mappings of sensors to vehicle mounting positions. Every member returns a Task.
 * Saving solutions and solution devices takes an isInitialSave flag. Sensors and mappings each
 * have a GetUpdated list, and GetNextNewTirematicsSensorId supplies ids for inserted sensors.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface ITirematicsSqlLiteRepository
    {
        Task SaveTirematicsSolutionsAsync(List<TirematicsSolution> tirematicsSolutions, bool isInitialSave);

        Task SaveTirematicsSolutionDevicesAsync(List<TirematicsSolutionDevice> tirematicsSolutionDevices, bool isInitialSave);

        Task SaveFleetDepotSolutionsAsync(List<FleetDepotSolution> fleetDepotSolution);

        Task SaveTirematicsSensorsAsync(List<TirematicsSensor> tirematicsSensors);

        Task<List<TirematicsSensor>> GetInStockTirematicsSensors(int fleetId);

        Task<List<TirematicsSensor>> GetTirematicsSensors(int fleetId);

        Task UpdateTirematicsSensor(TirematicsSensor tirematicsSensor);

        Task<TirematicsSensor> GetTirematicsSensor(int id);

        Task<TirematicsSensorPositionMapping> GetActiveTirematicsSensorPositionMapping(int tirematicsSensorId);

        /// <summary>
        /// Returns an unnamed pair of strings for a sensor id given as a string, whereas the other
        /// sensor lookups take an int id.
        /// </summary>
        Task<(string, string)> GetSensorMappedVehiclePositionInfo(string sensorId);

        /// <summary>
        /// Has two overloads: one takes the mapping entity and returns an int, the other takes an
        /// id and returns a bool.
        /// </summary>
        Task<int> DeleteTirematicsSensorPositionMapping(TirematicsSensorPositionMapping sensorMapping);

        Task<bool> DeleteTirematicsSensorPositionMapping(int id);

        Task UpdateTirematicsSensorPositionMapping(TirematicsSensorPositionMapping sensorMapping);

        Task<List<TirematicsSolution>> GetActiveTirematicsSolution(int depotId);

        Task<TirematicsSolutionDevice> GetTirematicsSolutionDevice(int tirematicsSolutionId);

        Task<int> GetNextNewTirematicsSensorId();

        Task InsertTirematicsSensor(TirematicsSensor tirematicsSensor);

        /// <summary>
        /// Looks up by individual vehicle id and mounting position code, the same key the mapping
        /// lookup below uses.
        /// </summary>
        Task<TirematicsSensor> GetActiveTirematicsSensor(int individualVehicleId, string mountingPositionCode);

        Task<TirematicsSensorPositionMapping> GetTirematicsSensorPositionMappingByVehicleAndMountingPosition(int individualVehicleId , string mountingPositionCode);

        Task<List<TirematicsSensor>> GetUpdatedTirematicsSensors();

        Task<List<TirematicsSensorPositionMapping>> GetUpdatedTirematicsSensorPositionMappings();

        Task InsertTirematicsSensorPositionMapping(TirematicsSensorPositionMapping tirematicsSensorPositionMapping);

        Task<bool> DeleteTirematicsSensor(int id);

        /// <summary>
        /// Keyed by individual vehicle id, unlike IsSyncUpRequiredAsync in the scrapped inspection
        /// repository, which takes no argument.
        /// </summary>
        Task<bool> IsTirematicsSensorMappingSyncUpRequired (int individualVehicleId);

        Task<List<VehicleMappedTirematicsSensorModel>> GetTirematicsSensorsForSelection(int fleetId);
    }
}
