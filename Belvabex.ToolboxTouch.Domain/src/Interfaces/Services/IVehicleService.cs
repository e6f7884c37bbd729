/*
 * Declares the vehicle contract, including every member of ISyncRequiredService. It spans
 * downloads by depot, fleet or test instruction id, vehicle lookups and list items, saving a
 * vehicle with its standards and axle details, local and online deletes, fleet vehicle defaults
 * and size groups, makers and models, Tirematics sensor position mappings, and up-sync handling.
 * Only the inspection-sync setter is synchronous; it returns nothing, so its effect is on state
 * the implementation keeps.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.Domain.Model;
using static Belvabex.ToolboxTouch.Domain.Data.Constants;
using System;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IVehicleService : ISyncRequiredService
    {
        /// <summary>
        /// The depot id is nullable here, as it is for GetVehicleByDepotAndNumberAsync, so null is
        /// a value callers may pass.
        /// </summary>
        Task DownloadVehiclesAsync(int? depotId);
        Task DownloadAllVehiclesAsync();
        Task DownloadTirematicsSensorPositionMappingByFleetIdAsync(int fleetId);
        Task<IReadOnlyCollection<Vehicle>> GetVehiclesBasedOnFleetVehicleTravellingStatus(int fleetId, int depotId);
        Task<IReadOnlyCollection<Vehicle>> GetVehiclesByDepotAsync(int depotId);
        Task<IEnumerable<VehicleListItem>> GetVehicleListItemsByFleetAsync(int fleetId);
        Task<Vehicle> GetVehicleAsync(int vehicleId);
        /// <summary>
        /// Unlike GetVehicleAsync, this form also takes a fleet id.
        /// </summary>
        Task<Vehicle> GetVehicleWithLayoutAsync(int vehicleId, int fleetId);
        Task<List<VehicleStandard>> GetVehicleStandardsByVehicleIdAsync(int vehicleId);
        Task<List<VehicleAxleDetail>> GetVehicleAxleDetailsByVehicleAsync(int vehicleId);
        Task<int> GetNextNewVehicleIdAsync();
        /// <summary>
        /// Saves a vehicle with its VehicleStandard and VehicleAxleDetail lists in one call and
        /// reports a bool; the two getters above read each list back by vehicle id.
        /// </summary>
        Task<bool> SaveVehicleAsync(Vehicle vehicle, List<VehicleStandard> vehicleStandards, List<VehicleAxleDetail> vehicleAxleDetails);
        Task<bool> DeleteVehicleAsync(int vehicleId);
        Task<IReadOnlyCollection<Vehicle>> GetNewVehiclesAsync(int depotId);
        Task<Vehicle> GetVehicleByDepotAndNumberAsync(int? depotId, string number);
        Task<bool> IsDeletableIndividualVehicleOnlineAsync(int individualVehicleId);
        /// <summary>
        /// Returns a bare Task, so the caller gets no vehicle back; it takes a local id, a vehicle
        /// number and a fleet id.
        /// </summary>
        Task GetIndividualVehicleByIdAsync(int localIndividualVehicleId, string vehicleNumber, int fleetId);
        /// <summary>
        /// Both local deletes return an int task, unlike DeleteVehicleAsync above, which returns a
        /// bool.
        /// </summary>
        Task<int> DeleteVehicleLocalAsync(int vehicleId);
        Task<int> DeleteVehicleInspectionLocalAsync(int individualVehicleId);
        Task DownloadAllVehiclesByFleetIdAsync(int fleetId);
        Task DeleteVehicleAddedDuringYardCheck(Vehicle vehicle);
        //FleetVehicleDefault and FleetVehicleDefaultStandard
        Task DownloadAllFleetVehicleDefaultsAsync(int fleetId);
        Task DownloadAllFleetVehicleDefaultStandardsAsync(int fleetId);
        /// <summary>
        /// Takes a nullable vehicle type id and returns FleetVehicleDefault items, the same type
        /// that has its own per-fleet download above.
        /// </summary>
        Task<IReadOnlyCollection<FleetVehicleDefault>> GetMaintenancePoliciesByVehicleTypeId(int? vehicleTypeId);
        Task<bool> HasDownloadedFleet(int id);
        Task<DataRefreshLog> GetDataRefreshLog(int fleetId);
        Task<IReadOnlyCollection<Vehicle>> GetVehiclesByFleet(int fleetId);
        /// <summary>
        /// VehicleLayoutType comes from the Constants class imported statically at the top, and is
        /// paired with a layout id and a vehicle type id.
        /// </summary>
        Task<IReadOnlyCollection<Maker>> GetMakersByLayoutAsync(VehicleLayoutType type, int vehicleLayoutId, int vehicleTypeNewId);
        /// <summary>
        /// Two overloads: this one finds a mapping by position code and vehicle id, the next by the
        /// mapping's own int id.
        /// </summary>
        Task<TirematicsSensorPositionMapping> GetTirematicsSensorPositionMappingAsync(string positionCode, int vehicleId);
        Task<TirematicsSensorPositionMapping> GetTirematicsSensorPositionMappingAsync(int id);
        Task<List<TirematicsSensorPositionMapping>> GetTirematicsSensorPositionMappingByVehicleIdAsync(int vehicleId);
        Task InsertTirematicsSensorPositionMapping(TirematicsSensorPositionMapping tirematicsSensorPositionMapping);
        Task<bool> DeleteTirematicsSensorPositionMappingAsync(int id);
        Task<int> GetNextNewTirematicsSensorPositionMappingIdAsync();
        /// <summary>
        /// Model.Model names the type Model inside the Model namespace; a bare Model here would
        /// resolve to the namespace instead.
        /// </summary>
        Task<IReadOnlyCollection<Model.Model>> GetModelByMakerIdAsync(int? makerId);
        /// <summary>
        /// ObsoleteAttribute makes each use raise an obsolete warning at build time, carrying the
        /// message that points to TirematicsService.
        /// </summary>
        [System.Obsolete("This method need to move to TirematicsService")]
        Task<bool> IsTirematicsSensorMappingSyncUpRequiredAsync();
        Task DownloadAllFleetVehicleSizeGroups();
        Task DownloadFleetVehicleSizeGroupsAsync(int fleetId);
        Task<IReadOnlyCollection<FleetVehicleSizeGroup>> GetFleetVehicleSizeGroupsByFleetVehicleIdAsync(int fleetVehicleId);
        Task<VehicleLayoutMountingPosition> GetVehicleLayoutMountingPositionAsync(int vehicleId, string mountingPositionCode);
        /// <summary>
        /// The only member here that is not awaitable.
        /// </summary>
        void SetIsFromInsectionSync(bool isFromInspectionSync);
        /// <summary>
        /// Takes a whole list of mappings and returns one Result for the batch.
        /// </summary>
        Task<Result> UpdateTirematicSensor(List<TirematicsSensorPositionMapping> tirematicSensorList);
        Task SetUpdatedVehiclesData(UpSyncModel upSyncModel);
        /// <summary>
        /// Adds an individual vehicle id to the UpSyncModel that SetUpdatedVehiclesData takes
        /// alone.
        /// </summary>
        Task SetUpdatedVehiclesDataByVehicleId(UpSyncModel upSyncModel, int individualVehicleId);
        /// <summary>
        /// The response takes a VehicleSyncResponseModel, while the failure path at the end takes a
        /// VehicleSyncModel.
        /// </summary>
        Task DoProcessUpSyncResponse(VehicleSyncResponseModel vehicleSyncResponseModel);
        Task UpdateVehicleReferenceToYardCheck(int oldId, int newId);
        /// <summary>
        /// Its parameter is an int tracked tire id.
        /// </summary>
        Task<Vehicle> GetVehicleBasedOnTrackedTireNumber(int trackedTireId);
        Task DownloadLatestTirematicsSensorPositionMappingsAsync(int depotId, int individualVehicleId);
        Task<string> GetVehicleStructureName(int? vehicleTypeNewId, int vehicleLayoutId);
        Task UpdateVehicleLastInspectionDate(int vehicleId, DateTime inspectionDate);
        Task<bool> CheckIsTirematicsEquippedVehicleAsync(int vehicleId);
        Task DownloadVehiclesByTestInstructionIdAsync(int testInstructionId);
        /// <summary>
        /// Overload of the depot lookup above that also takes a fleet id.
        /// </summary>
        Task<IReadOnlyCollection<Vehicle>> GetVehiclesByDepotAsync(int depotId, int fleetId);
        Task<IReadOnlyCollection<UntrackedInspectionVehicleListItem>> GetUntrackedInspectionVehicleListItemsAsync(int depotId);
        Task<UntrackedInspectionVehicleListItem> GetUntrackedInspectionVehicleListItemAsync(int vehicleId);

        Task<bool> IsSyncUpRequiredByvehicleIdAsync(int vehicleId);
        /// <summary>
        /// The params array lets callers list any number of individual vehicle ids after the fleet
        /// id, including none; GetVehiclesWithIds(3, 10, 11) passes the array {10, 11}.
        /// </summary>
        Task<IEnumerable<Vehicle>> GetVehiclesWithIds(int fleetId, params int[] individualVehicleIds);
        Task<IEnumerable<Vehicle>> GetVehiclesByFleetWithVehiclesTravelAndNumber(int fleetId, int depotId, string searchText);

        Task ProcessUpSyncFailed(VehicleSyncModel vehicleSyncModel);
    }
}
