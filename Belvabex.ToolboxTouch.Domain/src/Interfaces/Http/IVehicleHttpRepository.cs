/*
 * Declares the asynchronous contract for vehicle data: vehicles, their standards and axle details,
 * fleet vehicle defaults, permitted sizes, size groups and group refs, vehicle structures and
 * tirematics sensor position mappings. Many downloads come in pairs, an all-records form and a
 * form narrowed by fleet id, depot id or company id, most with a lastDate string. Saving and
 * uploading a vehicle take the vehicle together with its standards and axle details as one unit.
 * It also exposes an odometer upload and an online check of whether a vehicle may be deleted.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Http
{
    public interface IVehicleHttpRepository
    {
        Task<List<FleetVehicleDefault>> DownloadAllFleetVehicleDefaultsAsync(string lastDate);
        Task<List<FleetVehicleDefaultStandard>> DownloadAllFleetVehicleDefaultStandardsAsync(string lasDate);
        /// <summary>
        /// Overload of the lastDate-only download that also narrows by fleet id; the same pairing
        /// appears for default standards, permitted sizes, size groups and size group refs.
        /// </summary>
        Task<List<FleetVehicleDefault>> DownloadAllFleetVehicleDefaultsAsync(int fleetId, string lastDate);
        Task<List<FleetVehicleDefaultStandard>> DownloadAllFleetVehicleDefaultStandardsAsync(int fleetId, string lastDate);
        Task<List<Vehicle>> DownloadAllVehiclesAsync();
        Task<List<TirematicsSensorPositionMapping>> DownloadAllTirematicsSensorPositionMappingAsync(int companyId);
        Task<List<TirematicsSensorPositionMapping>> DownloadTirematicsSensorPositionMappingByFleetIdAsync(int fleetId, string lastDate);
        Task<List<VehicleStandard>> DownloadAllVehicleStandardsAsync();
        Task<List<VehicleAxleDetail>> DownloadAllVehicleAxleDetailsAsync();
        Task<List<Vehicle>> DownloadAllVehiclesByFleetIdAsync(int fleetId, string lastDate);
        Task<List<VehicleStructure>> DownloadAllVehicleStructuresAsync(string lastDate);
        /// <summary>
        /// depotId is a nullable int in this and the next two depot downloads, unlike the plain int
        /// fleet ids elsewhere.
        /// </summary>
        Task<List<Vehicle>> DownloadVehiclesByDepotIdAsync(int? depotId, string lastDate);
        Task<List<VehicleStandard>> DownloadVehicleStandardsByDepotIdAsync(int? depotId, string lastDate);
        Task<List<VehicleAxleDetail>> DownloadVehicleAxleDetailsByDepotIdAsync(int? depotId, string lastDate);
        /// <summary>
        /// Looks a vehicle up by a local id, a vehicle number and a fleet id together and returns
        /// one Vehicle rather than a list.
        /// </summary>
        Task<Vehicle> GetIndividualVehicleByIdAsync(int LocalIndividualVehicleId, string VehicleNumber, int fleetId);
        Task<bool> IsDeletableIndividualVehicleOnlineAsync(int individualVehicleId);
        Task<Result> SaveVehicleAsync(Vehicle vehicle, List<VehicleStandard> vehicleStandards, List<VehicleAxleDetail> vehicleAxleDetails);
        /// <summary>
        /// Takes the same three inputs as SaveVehicleAsync plus isFromInspectionSync, so a caller
        /// must state whether the upload comes from an inspection sync.
        /// </summary>
        Task<Result> UploadVehicleAsync(Vehicle vehicle, List<VehicleStandard> vehicleStandards, List<VehicleAxleDetail> vehicleAxleDetails, bool isFromInspectionSync);
        Task<Result> UploadOdoMeterReadingAsync(OdometerReading odometerReading);
        Task<List<VehicleStandard>> DownloadVehicleStandardsByFleetAsync(int fleetId);
        Task<List<VehicleAxleDetail>> DownloadVehicleAxleDetailByFleetAsync(int fleetId);
        Task<List<FleetVehiclePermittedSize>> DownloadAllFleetVehicleSizes();
        Task<List<FleetVehicleSizeGroup>> DownloadAllFleetVehicleSizeGroups();
        Task<List<FleetVehiclePermittedSize>> DownloadFleetVehicleSizesAsync(int fleetId, string lastDate);
        Task<List<FleetVehicleSizeGroup>> DownloadFleetVehicleSizeGroupsAsync(int fleetId, string lastDate);
        /// <summary>
        /// Sends a list of sensor position mappings and returns one Result for the whole list.
        /// </summary>
        Task<Result> UpdateTirematicSensor(List<TirematicsSensorPositionMapping> tirematicSensorList);
        Task<List<FleetVehicleSizeGroupRef>> DownloadAllFleetVehicleSizeGroupRefs();
        Task<List<FleetVehicleSizeGroupRef>> DownloadFleetVehicleSizeGroupRefsAsync(int fleetId, string lastDate);

        Task<IEnumerable<TirematicsSensorPositionMapping>> GetIndividualVehicleTirematicsSensorPositionMappingsAsync(int individualVehicleId);

        /// <summary>
        /// Overload that adds a depot id ahead of the vehicle id; both overloads return
        /// IEnumerable, while the other downloads here return List.
        /// </summary>
        Task<IEnumerable<TirematicsSensorPositionMapping>> GetIndividualVehicleTirematicsSensorPositionMappingsAsync(int depotId, int individualVehicleId);
    }
}
