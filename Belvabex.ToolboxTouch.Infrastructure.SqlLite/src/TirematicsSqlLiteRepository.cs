/*
 * A SQLite-backed store for tire-monitoring solutions, their devices, depot links, sensors, and
 * the mappings of sensors to vehicle mounting positions. Every method first calls the base class's
 * VerifyTableAndGetConnection or VerifyTablesAndGetConnection with the entity types it touches,
 * then reads or writes through the returned connection. The batch save methods delete by Id the
 * items flagged IsDeleted and insert-or-replace the rest. Sensors created locally get negative Ids
 * from GetNextNewTirematicsSensorId. The change-tracking reads return rows flagged IsUpdated,
 * plus, for mappings, rows with negative Ids.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Comparer;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public class TirematicsSqlLiteRepository : BaseSqlLiteRepository, ITirematicsSqlLiteRepository
    {
        /// <summary>
        /// Receives the raw columns of the GetActiveTirematicsSolution query, including the
        /// resource keys joined in as SolutionName and SolutionType, before they are copied into
        /// TirematicsSolution objects.
        /// </summary>
        private class TirematicsSolutionDTO
        {
            public int Id { get; set; }
            public byte SolutionTypeId { get; set; }
            public byte SolutionNameId { get; set; }
            public string SolutionType { get; set; }
            public string SolutionName { get; set; }
        }

        /// <summary>
        /// Row shape for the two columns selected in GetSensorMappedVehiclePositionInfo, matched to
        /// the properties by column name.
        /// </summary>
        private class SensorMappedMountingPositionInfo
        {
            public string Number { get; set; }
            public string MountingPositionCode { get; set; }
        }

        /// <summary>
        /// With isInitialSave true, the delete pass is skipped and the whole list, including any
        /// items flagged IsDeleted, is handed to the base InsertAllAsync.
        /// </summary>
        public async Task SaveTirematicsSolutionsAsync(List<TirematicsSolution> tirematicsSolutions, bool isInitialSave)
        {
            if (isInitialSave)
            {
                await InsertAllAsync(tirematicsSolutions);
            }
            else
            {
                IToolboxAsyncSqliteConnection connection;
                connection = await VerifyTableAndGetConnection<TirematicsSolution>();

                // This is materialized once so the delete loop and the Except below both work from
                // the same snapshot of flagged items.
                var deletedItems = tirematicsSolutions.Where(s => s.IsDeleted).ToList();
                // Each delete is awaited here, so all of them finish before the insert below begins.
                foreach (var d in deletedItems) await connection.Table<TirematicsSolution>().DeleteAsync(s => s.Id == d.Id);
                // Except uses IdEqualityComparer to drop the deleted items from the list. Except
                // also yields only distinct elements under that comparer, so repeated entries
                // collapse to the first one. The sequence is lazy and is only enumerated inside
                // InsertOrReplaceAllAsync.
                var updatedNewItems = tirematicsSolutions.Except(deletedItems, new IdEqualityComparer());

                await connection.InsertOrReplaceAllAsync(updatedNewItems);
            }
        }

        /// <summary>
        /// Follows the same two paths as SaveTirematicsSolutionsAsync, applied to solution devices.
        /// </summary>
        public async Task SaveTirematicsSolutionDevicesAsync(List<TirematicsSolutionDevice> tirematicsSolutionDevices, bool isInitialSave)
        {
            if (isInitialSave)
            {
                await InsertAllAsync(tirematicsSolutionDevices);
            }
            else
            {
                IToolboxAsyncSqliteConnection connection;
                connection = await VerifyTableAndGetConnection<TirematicsSolutionDevice>();

                var deletedItems = tirematicsSolutionDevices.Where(d => d.IsDeleted).ToList();
                foreach (var d in deletedItems) await connection.Table<TirematicsSolutionDevice>().DeleteAsync(s => s.Id == d.Id);
                var updatedNewItems = tirematicsSolutionDevices.Except(deletedItems, new IdEqualityComparer());
                await connection.InsertOrReplaceAllAsync(updatedNewItems);
            }
        }

        /// <summary>
        /// Has no initial-save branch, so every call runs the delete pass followed by the upsert.
        /// </summary>
        public async Task SaveFleetDepotSolutionsAsync(List<FleetDepotSolution> fleetDepotSolution)
        {
            var connection = await VerifyTableAndGetConnection<FleetDepotSolution>();
            var deletedItems = fleetDepotSolution.Where(d => d.IsDeleted).ToList();
            foreach (var d in deletedItems) await connection.Table<FleetDepotSolution>().DeleteAsync(s => s.Id == d.Id);
            var updatedNewItems = fleetDepotSolution.Except(deletedItems, new IdEqualityComparer());

            await connection.InsertOrReplaceAllAsync(updatedNewItems);
        }

        /// <summary>
        /// Uses the same delete-then-upsert pattern as SaveFleetDepotSolutionsAsync, applied to
        /// sensors.
        /// </summary>
        public async Task SaveTirematicsSensorsAsync(List<TirematicsSensor> tirematicsSensors)
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensor>();
            var deletedItems = tirematicsSensors.Where(d => d.IsDeleted).ToList();
            foreach (var d in deletedItems) await connection.Table<TirematicsSensor>().DeleteAsync(s => s.Id == d.Id);
            var updatedNewItems = tirematicsSensors.Except(deletedItems, new IdEqualityComparer());

            await connection.InsertOrReplaceAllAsync(updatedNewItems);
        }

        /// <summary>
        /// The in-stock status is written into the SQL text as the enum's byte value, while fleetId
        /// is bound through the ? placeholder. A sensor is reached through its depot's FleetId.
        /// Results are ordered by SensorId.
        /// </summary>
        public async Task<List<TirematicsSensor>> GetInStockTirematicsSensors(int fleetId)
        {
            var connection = await VerifyTablesAndGetConnection<TirematicsSensor, Depot>();
            var query = $@"SELECT TirematicsSensor.*
                        FROM TirematicsSensor
                        INNER JOIN Depot ON TirematicsSensor.FleetDepotId = Depot.Id
                        WHERE Depot.FleetId = ? AND TirematicsSensor.IsDeleted = 0 AND TirematicsSensor.Status = {(byte)TirematicsSensorTyreIdDesiredAction.InStock}
                        ORDER BY SensorId";
            return await connection.QueryAsync<TirematicsSensor>(query, fleetId);
        }

        /// <summary>
        /// Works like GetInStockTirematicsSensors but has no status filter and no ordering.
        /// </summary>
        public async Task<List<TirematicsSensor>> GetTirematicsSensors(int fleetId)
        {
            var connection = await VerifyTablesAndGetConnection<TirematicsSensor, Depot>();
            var query = @"SELECT TirematicsSensor.*
                        FROM TirematicsSensor
                        INNER JOIN Depot ON TirematicsSensor.FleetDepotId = Depot.Id
                        WHERE Depot.FleetId = ? AND TirematicsSensor.IsDeleted = 0";
            return await connection.QueryAsync<TirematicsSensor>(query, fleetId);
        }

        public async Task UpdateTirematicsSensor(TirematicsSensor tirematicsSensor)
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensor>();

            await connection.UpdateAsync(tirematicsSensor);
        }

        /// <summary>
        /// The first call supplies the connection that is used. The second call only ensures the
        /// other joined tables exist, and the connection it returns is discarded.
        /// </summary>
        public async Task<List<VehicleMappedTirematicsSensorModel>> GetTirematicsSensorsForSelection(int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensor>();
            await VerifyTablesAndGetConnection<Depot, TirematicsSensorPositionMapping, Vehicle, FleetVehicleType, VehicleLayoutMountingPosition>();

            // The LEFT JOINs keep sensors that have no active mapping, and for those the position,
            // description and vehicle columns come back null. The descriptions come from the
            // layout of the vehicle's fleet vehicle type. Sensor rows here are not filtered on
            // IsDeleted.
            var query = @"SELECT
	                        TS.Id,
	                        TS.SensorId,
	                        TS.Status,
	                        TS.Connectivity,
	                        TMap.MountingPositionCode,
	                        VMount.Description as MountingPositionCode_Description,
	                        VMount.USDescription as MountingPositionCode_USDescription,
	                        V.Number as VehicleNumber
                        FROM TirematicsSensor TS
                        JOIN Depot D
                            ON D.Id = TS.FleetDepotId
                        LEFT JOIN TirematicsSensorPositionMapping TMap
                            ON TMap.TirematicsSensorId = TS.Id 
							AND TMap.IsDeleted = 0
                        LEFT JOIN Vehicle V
                            ON TMap.IndividualVehicleId = V.Id
                        LEFT JOIN FleetVehicleType FT
                            ON FT.Id = V.FleetVehicleTypeId
                        LEFT JOIN VehicleLayoutMountingPosition VMount
                            ON VMount.MountingPositionCode = TMap.MountingPositionCode
	                            AND VMount.VehicleLayoutId = FT.VehicleLayoutId
						WHERE D.FleetId = ?";

            return await connection.QueryAsync<VehicleMappedTirematicsSensorModel>(query, fleetId);
        }

        /// <summary>
        /// Returns null when no sensor has this Id.
        /// </summary>
        public async Task<TirematicsSensor> GetTirematicsSensor(int id)
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensor>();
            return await connection.Table<TirematicsSensor>().Where(s => s.Id == id).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Returns null when there is no non-deleted mapping. With no ordering, which mapping is
        /// returned is not fixed when several match.
        /// </summary>
        public async Task<TirematicsSensorPositionMapping> GetActiveTirematicsSensorPositionMapping(int tirematicsSensorId)
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
            return await connection
                .Table<TirematicsSensorPositionMapping>()
                .Where(t => t.TirematicsSensorId == tirematicsSensorId && !t.IsDeleted)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// SensorId is compared with both sides upper-cased, so "ab12" matches a stored "AB12". A
        /// null sensorId binds as NULL, and "= NULL" matches no row, so the method returns (null,
        /// null). It returns the same pair when there is no active mapping.
        /// </summary>
        public async Task<(string, string)> GetSensorMappedVehiclePositionInfo(string sensorId)
        {
            var connection = await VerifyTablesAndGetConnection<TirematicsSensorPositionMapping, TirematicsSensor, Vehicle>();

            var query = @"SELECT V.Number, TSPM.MountingPositionCode
                            FROM TirematicsSensorPositionMapping TSPM
                            INNER JOIN TirematicsSensor TS ON TSPM.TirematicsSensorId = TS.Id  
                            INNER JOIN Vehicle V ON TSPM.IndividualVehicleId = V.Id
                            WHERE TSPM.IsDeleted = 0 AND UPPER(TS.SensorId) = ?";

            var mountingPositionInfo = (await connection.QueryAsync<SensorMappedMountingPositionInfo>(query, sensorId?.ToUpper())).FirstOrDefault();

            return (mountingPositionInfo?.Number, mountingPositionInfo?.MountingPositionCode);
        }

        /// <summary>
        /// Deletes by the primary key of the passed object and returns the number of rows removed.
        /// </summary>
        public async Task<int> DeleteTirematicsSensorPositionMapping(TirematicsSensorPositionMapping sensorMapping)
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
            return await connection.DeleteAsync(sensorMapping);
        }

        public async Task UpdateTirematicsSensorPositionMapping(TirematicsSensorPositionMapping sensorMapping)
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
            await connection.UpdateAsync(sensorMapping);
        }

        /// <summary>
        /// DISTINCT collapses the duplicate rows produced when a solution has several matching
        /// devices or depot links. The LEFT JOINs leave SolutionName or SolutionType null when no
        /// code value matches.
        /// </summary>
        public async Task<List<TirematicsSolution>> GetActiveTirematicsSolution(int depotId)
        {
            var connection = await VerifyTablesAndGetConnection<TirematicsSolution, TirematicsSolutionDevice, FleetDepotSolution, CodeNamespaceValue>();
            var query = @"SELECT DISTINCT TS.*, CNSN.ResourceKey AS SolutionName, CNST.ResourceKey AS SolutionType
                        FROM TirematicsSolution TS
                        INNER JOIN TirematicsSolutionDevice TSD ON TS.Id = TSD.TirematicsSolutionId
                        INNER JOIN FleetDepotSolution FDS ON TS.Id = FDS.TirematicsSolutionId
                        LEFT JOIN CodeNamespaceValue CNSN ON TS.SolutionNameId = CNSN.Value AND CNSN.CodeNamespaceId = 8
                        LEFT JOIN CodeNamespaceValue CNST ON TS.SolutionTypeId = CNST.Value AND CNST.CodeNamespaceId = 7
                        WHERE FDS.FleetDepotId = ? AND TSD.DeviceTypeId = 1 ";

            var result = await connection.QueryAsync<TirematicsSolutionDTO>(query, depotId);
            // Only these five fields are carried into the returned solutions, so any other columns
            // selected by TS.* are dropped.
            return result.Select(
                t =>
                new TirematicsSolution
                {
                    Id = t.Id,
                    SolutionNameId = t.SolutionNameId,
                    SolutionTypeId = t.SolutionTypeId,
                    SolutionName = t.SolutionName,
                    SolutionType = t.SolutionType
                }).ToList();
        }

        /// <summary>
        /// Applies the same DeviceTypeId filter as GetActiveTirematicsSolution. It returns null if
        /// the solution has no such device.
        /// </summary>
        public async Task<TirematicsSolutionDevice> GetTirematicsSolutionDevice(int tirematicsSolutionId)
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSolutionDevice>();
            return await connection.Table<TirematicsSolutionDevice>().Where(t => t.TirematicsSolutionId == tirematicsSolutionId && t.DeviceTypeId == 1).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Finds the lowest existing negative Id and goes one below it. For example, if the Ids -1
        /// and -3 exist, the smallest is -3 and the method returns -4. If there are no negative
        /// Ids, it returns -1. Positive Ids are never considered.
        /// </summary>
        public async Task<int> GetNextNewTirematicsSensorId()
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensor>();
            var tirematicsSensor = await connection
                .Table<TirematicsSensor>()
                .Where(x => x.Id < 0)
                .OrderBy(x => x.Id)
                .FirstOrDefaultAsync();

            return tirematicsSensor == null ? -1 : tirematicsSensor.Id - 1;
        }

        public async Task InsertTirematicsSensor(TirematicsSensor tirematicsSensor)
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensor>();
            // Replacing means an existing row with the same key is overwritten rather than
            // rejected.
            await connection.InsertOrReplaceAsync(tirematicsSensor);
        }

        public async Task<TirematicsSensor> GetActiveTirematicsSensor(int individualVehicleId, string mountingPositionCode)
        {
            var connection = await VerifyTablesAndGetConnection<TirematicsSensorPositionMapping, TirematicsSensor>();

            // The mounting position code is matched case-insensitively by upper-casing both sides.
            // Only mappings not flagged deleted count, and the method returns null when none
            // match.
            var query = @"SELECT TS.*
                            FROM TirematicsSensorPositionMapping TSPM
                            INNER JOIN TirematicsSensor TS ON TSPM.TirematicsSensorId = TS.Id 
                            WHERE TSPM.IsDeleted = 0 AND TSPM.IndividualVehicleId = ? AND UPPER(TSPM.MountingPositionCode) = ?";

            var activeTirematicsSensor = await connection.QueryAsync<TirematicsSensor>(query, individualVehicleId, mountingPositionCode?.ToUpper());

            return activeTirematicsSensor.FirstOrDefault();
        }

        /// <summary>
        /// Unlike GetActiveTirematicsSensor, this compares the mounting position code exactly as
        /// given, without upper-casing it.
        /// </summary>
        public async Task<TirematicsSensorPositionMapping> GetTirematicsSensorPositionMappingByVehicleAndMountingPosition(int individualVehicleId, string mountingPositionCode)
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
            return await connection
                .Table<TirematicsSensorPositionMapping>()
                .Where(t => t.IndividualVehicleId == individualVehicleId && t.MountingPositionCode == mountingPositionCode && !t.IsDeleted)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Returns every sensor flagged IsUpdated, including rows that are also flagged IsDeleted.
        /// </summary>
        public async Task<List<TirematicsSensor>> GetUpdatedTirematicsSensors()
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensor>();
            return await connection.Table<TirematicsSensor>().Where(t => t.IsUpdated).ToListAsync();
        }

        /// <summary>
        /// A mapping with a negative Id is included even when IsUpdated is false.
        /// </summary>
        public async Task<List<TirematicsSensorPositionMapping>> GetUpdatedTirematicsSensorPositionMappings()
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
            return await connection.Table<TirematicsSensorPositionMapping>().Where(t => t.IsUpdated || t.Id < 0).ToListAsync();
        }

        /// <summary>
        /// Returns true only if at least one row with this Id was removed.
        /// </summary>
        public async Task<bool> DeleteTirematicsSensorPositionMapping(int id)
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
            var result = await connection.Table<TirematicsSensorPositionMapping>().DeleteAsync(t => t.Id == id);
            return result > 0;
        }

        public async Task InsertTirematicsSensorPositionMapping(TirematicsSensorPositionMapping tirematicsSensorPositionMapping)
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
            await connection.InsertOrReplaceAsync(tirematicsSensorPositionMapping);
        }

        /// <summary>
        /// Returns true only if a sensor row with this Id was removed.
        /// </summary>
        public async Task<bool> DeleteTirematicsSensor(int id)
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensor>();
            var result = await connection.Table<TirematicsSensor>().DeleteAsync(t => t.Id == id);
            return result > 0;
        }

        /// <summary>
        /// Counts only mappings flagged IsUpdated for the vehicle. A mapping with a negative Id but
        /// IsUpdated false does not make this return true, unlike its inclusion in
        /// GetUpdatedTirematicsSensorPositionMappings.
        /// </summary>
        public async Task<bool> IsTirematicsSensorMappingSyncUpRequired(int individualVehicleId)
        {
            var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
            var syncUpRequiredSensorsCount = await connection.Table<TirematicsSensorPositionMapping>()
                .Where(t => t.IndividualVehicleId == individualVehicleId && t.IsUpdated).CountAsync();
            return syncUpRequiredSensorsCount > 0;
        }
    }
}
