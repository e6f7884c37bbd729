/*
 * Declares the local SQLite store for vehicles and the data attached to them: standards, axle
 * details, fleet vehicle defaults, size groups, makers and models, Tirematics sensor position
 * mappings and odometer readings. Its members fall into a few groups: bulk saves of downloaded
 * lists (some paired with a lastDate string), lookups by id, depot or fleet, local edits, and
 * sync-up members that list changed rows and swap one id for another. Every member is asynchronous
 * and returns a Task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Belvabex.ToolboxTouch.Domain.Data.Constants;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface IVehicleSqlLiteRepository
    {
        /// <summary>
        /// Deletes return two result shapes: DeleteVehicleAsync and the mapping delete return a
        /// bool, while the two Local deletes return an int.
        /// </summary>
        Task<bool> DeleteVehicleAsync(int vehicleId);

        Task<bool> DeleteTirematicsSensorPositionMappingAsync(int id);

        Task<int> DeleteVehicleInspectionLocalAsync(int individualVehicleId);

        Task<int> DeleteVehicleLocalAsync(int vehicleId);

        /// <summary>
        /// Both Save...DefaultsAsync and Save...DefaultStandardsAsync are overloaded on a trailing
        /// lastDate string; the version without it takes only the list.
        /// </summary>
        Task SaveAllFleetVehicleDefaultsAsync(List<FleetVehicleDefault> fleetVehicleDefaults, string lastDate);

        Task SaveAllFleetVehicleDefaultsAsync(List<FleetVehicleDefault> fleetVehicleDefaults);

        Task SaveAllFleetVehicleDefaultStandardsAsync(List<FleetVehicleDefaultStandard> fleetVehicleDefaultStandards, string lastDate);

        Task SaveAllFleetVehicleDefaultStandardsAsync(List<FleetVehicleDefaultStandard> fleetVehicleDefaults);

        Task SaveAllVehiclesAsync(List<Vehicle> vehicles);

        Task SaveAllTirematicsSensorPositionMappingAsync(List<TirematicsSensorPositionMapping> vehicles);

        Task SaveAllVehicleStandardsAsync(List<VehicleStandard> vehicleStandards);

        Task SaveAllVehicleAxleDetailsAsync(List<VehicleAxleDetail> vehicleAxleDetails);

        /// <summary>
        /// Takes vehicles, their standards and their axle details as three separate lists plus a
        /// lastDate, keyed by fleet id. The SaveVehiclesAsync overload with five parameters takes
        /// the same lists keyed by a nullable depot id instead.
        /// </summary>
        Task SaveAllVehiclesByFleetIdAsync(int fleetId, List<Vehicle> vehicles, List<VehicleStandard> vehicleStandards, List<VehicleAxleDetail> vehicleAxleDetails, string lastDate);

        Task SaveAllVehicleStructuresAsync(List<VehicleStructure> vehicleStructures);

        Task SaveVehiclesAsync(int? depotId, List<Vehicle> vehicles, List<VehicleStandard> vehicleStandards, List<VehicleAxleDetail> vehicleAxleDetails, string lastDate);

        Task<IReadOnlyCollection<Vehicle>> GetVehiclesByDepotAsync(int depotId);

        Task<IReadOnlyCollection<Vehicle>> GetVehiclesByNoOfDaysAsync(int depotId, int noOfDays);

        Task SaveIndividualVehicleByIdAsync(int localIndividualVehicleId, Vehicle vehicle);

        /// <summary>
        /// Several lookups take int? ids (vehicle type, maker, model, depot), so callers may pass
        /// null; what comes back in that case is left to the implementation.
        /// </summary>
        Task<IReadOnlyCollection<FleetVehicleDefault>> GetMaintenancePoliciesByVehicleTypeId(int? vehicleTypeId);

        Task<IReadOnlyCollection<Maker>> GetMakersByLayoutAsync(VehicleLayoutType type, int vehicleLayoutId, int vehicleTypeNewId);

        Task<Maker> GetMakerByIdAsync(int? makerId);

        Task<Model.Model> GetModelByIdAsync(int? modelId);

        Task<IReadOnlyCollection<Model.Model>> GetModelsByMakerIdAsync(int? makerId);

        Task<IReadOnlyCollection<Vehicle>> GetNewVehiclesAsync(int depotId);

        /// <summary>
        /// Pairs with ReplaceNewWithActualVehicleAsync, whose first argument is the newly inserted
        /// id and whose second is the actual id that replaces it.
        /// </summary>
        Task<int> GetNextNewVehicleIdAsync();

        Task<Vehicle> GetVehicleAsync(int vehicleId);

        Task<Vehicle> GetVehicleByDepotAndNumberAsync(int? depotId, string number);

        Task<IReadOnlyCollection<Vehicle>> GetVehiclesByFleet(int fleetId, string lang);

        /// <summary>
        /// Overloaded: this form finds a mapping by position code within one vehicle, and the next
        /// finds it by the mapping's own id.
        /// </summary>
        Task<TirematicsSensorPositionMapping> GetTirematicsSensorPositionMappingAsync(string positionCode, int vehicleId);

        Task<TirematicsSensorPositionMapping> GetTirematicsSensorPositionMappingAsync(int id);

        Task<List<TirematicsSensorPositionMapping>> GetTirematicsSensorPositionMappingByVehicleIdAsync(int vehicleId);

        Task<List<VehicleStandard>> GetFirstVehicleStandardForVehicleByFleetIdAsync(int fleetId);

        Task<List<VehicleStandard>> GetVehicleStandardsByVehicleIdAsync(int vehicleId);

        Task<List<VehicleAxleDetail>> GetVehicleAxleDetailsAsync(int vehicleId);

        Task<bool> HasDownloadedFleet(int fleetId);

        Task<DataRefreshLog> GetDataRefreshLog(int fleetId);

        Task ReplaceNewWithActualVehicleAsync(int newlyInsertedVehicleId, int actualVehicleId);

        Task<bool> SaveVehicleLocallyAsync(Vehicle vehicle, List<VehicleStandard> vehicleStandards, List<VehicleAxleDetail> vehicleAxleDetails);

        Task InsertDownSyncLog(int vehicleId, int fleetId);

        /// <summary>
        /// IsSyncUpRequiredAsync checks across all vehicles, while the ByvehicleId variant checks
        /// one vehicle; the LocallyModified pair returns the matching vehicles in the same two
        /// scopes.
        /// </summary>
        Task<bool> IsSyncUpRequiredAsync();

        Task<bool> IsSyncUpRequiredByvehicleIdAsync(int vehicleId);

        /// <summary>
        /// The Obsolete attribute makes every call through this interface raise a compiler warning;
        /// the member stays part of the contract.
        /// </summary>
        [Obsolete("This method need to move to TirematicsSqliteRepository")]
        Task<bool> IsTirematicsSensorMappingSyncUpRequiredAsync();

        Task<List<Vehicle>> LocallyModifiedVehiclesSyncUpAsync();

        Task<List<Vehicle>> LocallyModifiedVehiclesSyncUpByVehicleIdAsync(int vehicleId);

        Task<bool> SaveVehicleOnlyLocallyAsync(Vehicle vehicle);

        Task InsertTirematicsSensorPositionMapping(TirematicsSensorPositionMapping tirematicsSensorPositionMapping);

        Task InsertUpdateTirematicsSensorPositionMapping(List<TirematicsSensorPositionMapping> tirematicsSensorPositionMappings);

        Task<int> GetNextNewTirematicsSensorPositionMappingIdAsync();

        Task InsertVehicleStandard(List<VehicleStandard> standards, Vehicle vehicle);

        /// <summary>
        /// Odometer readings follow the same shape as vehicles: list the updated readings, then
        /// replace a newly inserted id with the actual one.
        /// </summary>
        Task<List<OdometerReading>> GetOdometerReadingIsUpdated();

        Task ReplaceNewWithActualOdometerReadingId(int newlyInsertedOdometerReadingId, int actualOdometerReadingId);

        Task<int> DeleteOdoMeterReadingLocallyAsync(int odometerReadingId);

        Task<bool> SaveOdoMeterReadingLocallyAsync(OdometerReading odometerReading);

        /// <summary>
        /// shouldClearExisting defaults to false; a call made through this interface takes that
        /// default from this declaration, whatever an implementation declares.
        /// </summary>
        Task SaveFleetVehicleSizeGroupsAsync(List<FleetVehicleSizeGroup> fleetVehicleSizeGroups, List<FleetVehiclePermittedSize> fleetVehicleSizes, List<FleetVehicleSizeGroupRef> fleetVehicleSizeGroupRefs, bool shouldClearExisting = false);

        Task<IReadOnlyCollection<FleetVehicleSizeGroup>> GetFleetVehicleSizeGroupsByFleetVehicleIdAsync(int fleetVehicleId);

        Task InsertVehicleAxleDetail(List<VehicleAxleDetail> axledetails, Vehicle vehicle);

        Task<VehicleLayoutMountingPosition> GetVehicleLayoutMountingPositionAsync(int vehicleId, string mountingPositionCode);

        Task<List<Vehicle>> GetVehiclesCreatedDuringYardCheckWithId(int oldId);

        Task UpdateVehiclesAsync(List<Vehicle> vehicles);

        Task<bool> IsSyncedUntrackedInspectionForVehicle(Vehicle vehicle);

        Task<bool> IsSyncedOdometerForVehicle(Vehicle vehicle);

        Task<bool> IsSyncedTrackerInspectionForVehicle(Vehicle vehicle);

        Task SoftDeleteVehicle(Vehicle vehicle);

        Task<Vehicle> GetVehicleBasedOnTrackedTireNumber(int trackedTireId);

        Task DeleteTirematicsSensorPositionMappingByVehicleIdAsync(int individualVehicleId);

        Task<string> GetVehicleStructureName(int? vehicleTypeNewId, int vehicleLayoutId);

        Task UpdateUntrackedInspectionInfoForNewlySyncedVehicle(int localVehicleId, int newVehicleId);

        Task UpdateVehicleLastInspectionDate(int vehicleId, DateTime inspectionDate);

        Task<bool> CheckIsTirematicsEquippedVehicleAsync(int vehicleId);

        Task SaveVehiclesAsync(List<Vehicle> vehicles);

        Task<IReadOnlyCollection<VehicleListItem>> GetVehicleListItemsByFleet(int fleetId, string lang);

        Task<IReadOnlyCollection<UntrackedInspectionVehicleListItem>> GetUntrackedInspectionVehicleListItemsAsync(int depotId);

        Task<UntrackedInspectionVehicleListItem> GetUntrackedInspectionVehicleListItemAsync(int vehicleId);

        /// <summary>
        /// params lets callers pass ids one by one or as an array; a call with no ids passes an
        /// empty array, not null.
        /// </summary>
        Task<IEnumerable<Vehicle>> GetVehiclesWithIds(params int[] individualVehicleIds);

        Task<IEnumerable<Vehicle>> GetVehiclesByFleetWithVehiclesTravelAndNumber(int fleetId, int depotId, string lang, string searchText);
    }
}
