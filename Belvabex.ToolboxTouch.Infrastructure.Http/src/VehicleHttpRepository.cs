using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Utilities;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;
namespace Belvabex.ToolboxTouch.Infrastructure.Http.Repositories
{
    /// <summary>
    /// This repository is client specific to VehicleSyncService.
    /// </summary>
    public class VehicleHttpRepository : HttpRepositoryBase, IVehicleHttpRepository
    {
        /// <summary>
        /// Every relative path in this repository is appended to clientBaseUrl, so the base URL
        /// must end with the slash set here.
        /// </summary>
        public VehicleHttpRepository(IHttpClient httpClient) : base(httpClient)
        {
            // ApplicationContext.ApiUrl is read once, at construction. A later change to it is not
            // seen by an instance that already exists.
            clientBaseUrl = $"{ApplicationContext.ApiUrl}/api/IndividualVehicle/";
        }

        /// <summary>
        /// Download all the FleetVehicleDefaults learned from auto inspection from master database
        /// </summary>
        /// <param name="lastDate">This string should be based on utc date. Dont convert it to local. </param>
        /// <returns> FleetVehicleDefaults that were learned on or after the provided date</returns>
        public async Task<List<FleetVehicleDefault>> DownloadAllFleetVehicleDefaultsAsync(string lastDate)
        {
            // lastDate is concatenated as it is, without URL encoding. A null or empty value sends
            // an empty lastDownload parameter.
            var uri = "GetAllFleetVehicleDefaults?lastDownload=" + lastDate;
            var fleetVehicleDefaults = await DownloadItems<FleetVehicleDefault>(uri);

            return fleetVehicleDefaults;
        }

        public async Task<List<FleetVehicleDefault>> DownloadAllFleetVehicleDefaultsAsync(int fleetId, string lastDate)
        {
            // The lastDownload parameter is left out entirely when there is no date, which asks
            // the service for the full fleet set rather than an incremental sync.
            var uri = !string.IsNullOrEmpty(lastDate)
                 ? $"GetAllFleetVehicleDefaultsByLastDownload?fleetID={fleetId}&lastDownload={lastDate}"
                 : $"GetAllFleetVehicleDefaultsByLastDownload?fleetID={fleetId}";
            var fleetVehicleDefaults = await DownloadItems<FleetVehicleDefault>(uri);
                return fleetVehicleDefaults;
        }

        public async Task<List<FleetVehicleDefaultStandard>> DownloadAllFleetVehicleDefaultStandardsAsync(int fleetId, string lastDate)
        {
          // This follows the same rule as the fleet defaults overload: with no date the parameter
          // is omitted and a full download is requested.
          var uri = !string.IsNullOrEmpty(lastDate)
                ? $"GetAllFleetVehicleDefaultStandardsByLastDownload?fleetID={fleetId}&lastDownload={lastDate}"
                : $"GetAllFleetVehicleDefaultStandardsByLastDownload?fleetID={fleetId}";
            var vehicleDefaultStandards = await DownloadItems<FleetVehicleDefaultStandard>(uri);

                return vehicleDefaultStandards;
        }

        /// <summary>
        /// Download all the FleetVehicleDefaultStandard learned from auto inspection from master database
        /// </summary>
        /// <param name="lastDate">This string should be based on utc date. Dont convert it to local. </param>
        /// <returns> FleetVehicleDefaultStandards that were learned on or after the provided date</returns>
        public async Task<List<FleetVehicleDefaultStandard>> DownloadAllFleetVehicleDefaultStandardsAsync(string lastDate)
        {
            var uri = "GetAllFleetVehicleDefaultStandards?lastDownload=" + lastDate;
            var vehicleDefaultStandards = await DownloadItems<FleetVehicleDefaultStandard>(uri);

            return vehicleDefaultStandards;
        }

        /// <summary>
        ///     Download all the vehicle entities associated with the individualVehicles
        /// </summary>
        /// <returns> vehicle entities associated with the individualVehicles</returns>
        public async Task<List<Vehicle>> DownloadAllVehiclesAsync()
        {
            var uri = "GetAllIndvidualVehicles";
            var vehicles = await DownloadItems<Vehicle>(uri);
                return vehicles;
        }

        /// <summary>
        /// Download all the sensor position mapping by company.
        /// </summary>
        /// <param name="companyId"></param>
        /// <returns></returns>
        public async Task<List<TirematicsSensorPositionMapping>> DownloadAllTirematicsSensorPositionMappingAsync(int companyId)
        {
            // This call has no date filter, so it always returns every mapping for the company.
            var uri = $"GetAllTireMaticsSensorPositionMapping?companyId={companyId}";
            var tireMaticsSensorPositionMappings = await DownloadItems<TirematicsSensorPositionMapping>(uri);

                return tireMaticsSensorPositionMappings;
        }

        /// <summary>
        /// Download all the sensor position mapping by fleetId.
        /// </summary>
        /// <param name="fleetId"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        public async Task<List<TirematicsSensorPositionMapping>> DownloadTirematicsSensorPositionMappingByFleetIdAsync(int fleetId, string lastDate)
        {
            // lastDate is sent even when it is null or empty. That yields "lastDownload=" with no
            // value, unlike the fleet overloads that omit the parameter.
            var uri = $"GetAllTireMaticsSensorPositionMappingsByFleetId?fleetID={fleetId}&lastDownload={lastDate}";
            var tireMaticsSensorPositionMappings = await DownloadItems<TirematicsSensorPositionMapping>(uri);

                return tireMaticsSensorPositionMappings;
        }

        /// <summary>
        /// Download all vehicleStandards
        /// </summary>
        /// <returns></returns>
        public async Task<List<VehicleStandard>> DownloadAllVehicleStandardsAsync()
        {
            var uri = "GetAllIndvidualVehicleStandards";
            var vehicleStandards = await DownloadItems<VehicleStandard>(uri);

                return vehicleStandards;
        }

        /// <summary>
        /// Download all vehicleAxleDetails
        /// </summary>
        /// <returns></returns>
        public Task<List<VehicleAxleDetail>> DownloadAllVehicleAxleDetailsAsync()
        {
            return DownloadItems<VehicleAxleDetail>("GetAllIndividualVehicleAxleDetails");
        }

        public async Task<List<Vehicle>> DownloadAllVehiclesByFleetIdAsync(int fleetId, string lastDate)
        {
            // Interpolating null produces an empty string, so both branches differ only in the
            // value. With no date the request ends with "lastDownload=".
            var uri = !string.IsNullOrEmpty(lastDate)
                ? $"GetIndividualVehiclesbyfleetId?fleetID={fleetId}&lastDownload={lastDate}"
                : $"GetIndividualVehiclesbyfleetId?fleetID={fleetId}&lastDownload={null}";
            var vehicles = await DownloadItems<Vehicle>(uri);
                return vehicles;
        }

        /// <summary>
        /// Download VehicleStructures by given last date to get data after last date.
        /// </summary>
        /// <param name="lastDate">The date must convert to string format before call this function.
        /// You can use <see cref="LocalStorageService.GetLastDownloadTimeForTable"/> to call.
        /// </param>
        /// <returns></returns>
        public async Task<List<VehicleStructure>> DownloadAllVehicleStructuresAsync(string lastDate)
        {
            // The null branch also produces "lastDownload=" with an empty value. The parameter is
            // always present.
            var uri = !string.IsNullOrEmpty(lastDate)
                    ? "GetAllVehicleStructuresByLastDownload?lastDownload=" + lastDate
                    : $"GetAllVehicleStructuresByLastDownload?lastDownload={null}";
            var vehicleStructures = await DownloadItems<VehicleStructure>(uri);
                return vehicleStructures;
        }

        public async Task<List<Vehicle>> DownloadVehiclesByDepotIdAsync(int? depotId, string lastDate)
        {
            // depotId is nullable. A null interpolates to an empty string and sends "depotId=".
            var uri = !string.IsNullOrEmpty(lastDate)
                ? $"GetIndvidualVehicles?depotId={depotId}&lastDownload={lastDate}"
                : $"GetIndvidualVehicles?depotId={depotId}&lastDownload={null}";
            var vehicles = await DownloadItems<Vehicle>(uri);
                return vehicles;
        }

        public async Task<List<VehicleStandard>> DownloadVehicleStandardsByDepotIdAsync(int? depotId, string lastDate)
        {
            // With no date, this switches to a different endpoint that takes no lastDownload at
            // all, not the incremental one.
            var uri = !string.IsNullOrEmpty(lastDate)
                ? $"GetIndvidualVehicleStandardsByLastDownload?depotId={depotId}&lastDownload={lastDate}"
                : $"GetIndvidualVehicleStandards?depotId={depotId}";
            var vehicleStandards = await DownloadItems<VehicleStandard>(uri);
                return vehicleStandards;
        }

        /// <summary>
        /// Gets the vehicle of a fleet by its vehicle number, sent as a request header.
        /// </summary>
        /// <param name="LocalIndividualVehicleId"></param>
        /// <param name="VehicleNumber"></param>
        /// <param name="fleetId"></param>
        /// <returns></returns>
        public async Task<Vehicle> GetIndividualVehicleByIdAsync(int LocalIndividualVehicleId, string VehicleNumber, int fleetId)
        {
            // The vehicle number goes in a request header rather than the query string.
            // LocalIndividualVehicleId is not sent at all.
            var uri = $"GetVehicleByFleetWithVehicleNumber?fleetId={fleetId}";

            var requestParams = new Dictionary<string, string>
                {
                    { "VehicleNumber", VehicleNumber },
                };
            var item = await DownloadItemWithHeaders<Vehicle>(uri, requestParams);
            return item;
        }

        public async Task<bool> IsDeletableIndividualVehicleOnlineAsync(int individualVehicleId)
        {
            var uri = $"IsDeletableIndividualVehicle?individualVehicleId={individualVehicleId}";

            var result = await DownloadItem<bool>(uri);
                return result;
        }

        /// <summary>
        /// Method runs single Add and/or Update stored procedures.
        /// The stored procedures will fail if you attempt to add duplicate column data (Tractors and Trailers only) or have missing part data.
        /// </summary>
        /// <param name="vehicle"></param>
        /// <param name="vehicleStandards"></param>
        /// <param name="vehicleAxleDetails"></param>
        /// <returns>Result entity with results of stored procedure result.</returns>
        public Task<Result> SaveVehicleAsync(Vehicle vehicle, List<VehicleStandard> vehicleStandards, List<VehicleAxleDetail> vehicleAxleDetails)
        {
            // Saving from outside inspection sync never sets VehicleLastInspectionDate on the
            // upload model.
            return UploadVehicleAsync(vehicle, vehicleStandards, vehicleAxleDetails, false);
        }

        /// <summary>
        /// Method runs single Add and/or Update stored procedures.
        /// The stored procedures will fail if you attempt to add duplicate tractor data or have missing part data.
        /// </summary>
        /// <param name="vehicle"></param>
        /// <param name="vehicleStandards"></param>
        /// <param name="vehicleAxleDetails"></param>
        /// <returns>Result entity with results of stored procedure result.</returns>
        public async Task<Result> UploadVehicleAsync(Vehicle vehicle, List<VehicleStandard> vehicleStandards, List<VehicleAxleDetail> vehicleAxleDetails, bool isFromInspectionSync = false)
        {
            Result result = null;

            // Nothing is uploaded and null is returned if the vehicle is missing, if the standards
            // list is null or empty, or if the axle list is null. An empty axle list is still
            // uploaded.
            if (vehicle != null && vehicleStandards != null && vehicleStandards.Any() && vehicleAxleDetails != null)
            {
                var vehicleUploadModel = new VehicleUpload
                {
                    Vehicle = vehicle,
                    VehicleStandards = vehicleStandards,
                    VehicleAxleDetails = vehicleAxleDetails,
                };

                // The last inspection date is only sent for inspection sync, formatted by the same
                // helper used for incremental sync dates.
                if (isFromInspectionSync)
                {
                    if (vehicleUploadModel.Vehicle.LastInspectionDateTime != null)
                    {
                        vehicleUploadModel.VehicleLastInspectionDate =
                            UtcDateForIncrementalSync.ToDateString(
                                vehicleUploadModel.Vehicle.LastInspectionDateTime.Value);
                    }
                    else
                    {
                        // A vehicle with no inspection yet sends an empty string, not null, so the
                        // field is still present in the upload.
                        vehicleUploadModel.VehicleLastInspectionDate = System.String.Empty;
                    }
                }
                // Exceptions from UploadItems are not caught here and propagate to the caller.
                result = await UploadItems<VehicleUpload>(vehicleUploadModel, "SaveVehicle");
            }

            return result;
        }

        /// <summary>
        /// Method runs single Add and/or Update stored procedures to update TirematicSensor.
        /// The stored procedures will fail if you attempt to add duplicate tractor data or have missing part data.
        /// </summary>
        /// <param name="tirematicSensorList"></param>
        /// <returns>Result entity, or null if nothing was uploaded or the upload failed.</returns>
        public async Task<Result> UpdateTirematicSensor(List<TirematicsSensorPositionMapping> tirematicSensorList)
        {
            Result result = null;
            // A null list returns null without calling the service. An empty list is still
            // uploaded.
            if (tirematicSensorList != null)
            {
                var methodName = "UpdateTirematicSensor";
                // Any failure during upload is swallowed, so the caller sees null both for "not
                // sent" and for "failed".
                try
                {
                    result = await UploadItems<List<TirematicsSensorPositionMapping>>(tirematicSensorList, methodName);
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        public async Task<Result> UploadOdoMeterReadingAsync(OdometerReading odometerReading)
        {
            var methodName = "SaveOdometerReading";
                // This has no null check, so a null reading is passed straight to UploadItems.
                var result = await UploadItems(odometerReading, methodName);
            return result;
        }

        public async Task<List<VehicleStandard>> DownloadVehicleStandardsByFleetAsync(int fleetId)
        {
            var uri =  $"GetIndvidualVehicleStandardsByFleet?FleetId={fleetId}";
            var vehicleStandards = await DownloadItems<VehicleStandard>(uri);
            return vehicleStandards;
        }

        public Task<List<VehicleAxleDetail>> DownloadVehicleAxleDetailByFleetAsync(int fleetId)
        {
            var uri = $"GetIndividualVehicleAxleDetailByFleet?FleetId={fleetId}";
            return DownloadItems<VehicleAxleDetail>(uri);
        }

        public async Task<List<FleetVehiclePermittedSize>> DownloadAllFleetVehicleSizes()
        {
            var uri = $"GetAllFleetVehicleSizes";
            var items = await DownloadItems<FleetVehiclePermittedSize>(uri);
            return items;
        }

        public async Task<List<FleetVehicleSizeGroupRef>> DownloadAllFleetVehicleSizeGroupRefs()
        {
            var uri = $"GetAllFleetVehicleSizeGroupRefs";
            var items = await DownloadItems<FleetVehicleSizeGroupRef>(uri);
            return items;
        }

        public async Task<List<FleetVehicleSizeGroup>> DownloadAllFleetVehicleSizeGroups()
        {
            var uri = $"GetAllFleetVehicleSizeGroups";
            var items = await DownloadItems<FleetVehicleSizeGroup>(uri);
            return items;
        }

        public async Task<List<FleetVehiclePermittedSize>> DownloadFleetVehicleSizesAsync(int fleetId, string lastDate)
        {
            // With no date, lastDownload is omitted so that the same endpoint returns the full set
            // for the fleet.
            if (!string.IsNullOrEmpty(lastDate))
            {
                var uri = $"GetFleetVehicleSizeByLastDownload?fleetId={fleetId}&lastDownload={lastDate}";
                var items = await DownloadItems<FleetVehiclePermittedSize>(uri);
                return items;
            }
            else
            {
                var uri = $"GetFleetVehicleSizeByLastDownload?fleetId={fleetId}";
                var items = await DownloadItems<FleetVehiclePermittedSize>(uri);
                return items;
            }
        }

        public async Task<List<FleetVehicleSizeGroupRef>> DownloadFleetVehicleSizeGroupRefsAsync(int fleetId, string lastDate)
        {
            if (!string.IsNullOrEmpty(lastDate))
            {
                var uri = $"GetFleetVehicleSizeGroupRefByLastDownload?fleetId={fleetId}&lastDownload={lastDate}";
                var items = await DownloadItems<FleetVehicleSizeGroupRef>(uri);
                return items;
            }
            else
            {
                var uri = $"GetFleetVehicleSizeGroupRefByLastDownload?fleetId={fleetId}";
                var items = await DownloadItems<FleetVehicleSizeGroupRef>(uri);
                return items;
            }
        }

        public async Task<List<FleetVehicleSizeGroup>> DownloadFleetVehicleSizeGroupsAsync(int fleetId, string lastDate)
        {
            if (!string.IsNullOrEmpty(lastDate))
            {
                var uri = $"GetFleetVehicleSizeGroupByLastDownload?fleetId={fleetId}&lastDownload={lastDate}";
                var items = await DownloadItems<FleetVehicleSizeGroup>(uri);
                return items;
            }
            else
            {
                var uri = $"GetFleetVehicleSizeGroupByLastDownload?fleetId={fleetId}";
                var items = await DownloadItems<FleetVehicleSizeGroup>(uri);
                return items;
            }
        }

        public Task<List<VehicleAxleDetail>> DownloadVehicleAxleDetailsByDepotIdAsync(int? depotId, string lastDate)
        {
            // lastDownload is appended only when a date is given. Otherwise only depotId is sent.
            var uri = $"GetIndividualVehicleAxleDetailsByLastDownload?depotId={depotId}";

            if (!string.IsNullOrEmpty(lastDate))
            {
                uri = $"{uri}&lastDownload={lastDate}";
            }

            return DownloadItems<VehicleAxleDetail>(uri);
        }

        /// <summary>
        ///     Get the Sensors mapped to an individual vehicle, whatever its depot; the same call as
        ///     the overload below without the fleetLocationId filter.
        /// </summary>
        public async Task<IEnumerable<TirematicsSensorPositionMapping>>
                    GetIndividualVehicleTirematicsSensorPositionMappingsAsync(int individualVehicleId)
        {
            var uri = $"GetIndividualVehicleSensorMappings?individualVehicleId={individualVehicleId}";
            return await DownloadItem<IEnumerable<TirematicsSensorPositionMapping>>(uri);
        }

        /// <summary>
        ///     Get the Sensors mapped to individual vehicles
        ///     for all fleets at a depot
        /// </summary>
        /// <param name="depotId"></param>
        ///     The local identifier of the selected depot
        /// <param name="individualVehicleId"></param>
        ///     The local identifier of the selected individual vehicle
        /// <returns>List of TirematicsSensorPositionMapping</returns>
        public async Task<IEnumerable<TirematicsSensorPositionMapping>>
                    GetIndividualVehicleTirematicsSensorPositionMappingsAsync(int depotId, int individualVehicleId)
        {
            // depotId is sent under the name fleetLocationId. The response is read as a single
            // item holding the whole collection, not through DownloadItems.
            var uri = $"GetIndividualVehicleSensorMappings?fleetLocationId={depotId}&individualVehicleId={individualVehicleId}";
            var retItems = await DownloadItem<IEnumerable<TirematicsSensorPositionMapping>>(uri);

            return retItems;
        }
    }
}
