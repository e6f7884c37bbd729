using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Vehicles;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using static Belvabex.ToolboxTouch.Domain.Data.Constants;

namespace Belvabex.ToolboxTouch.Services
{
    public partial class VehicleService : IVehicleService, ISyncRequiredService
    {
        private readonly IVehicleHttpRepository vehicleHttpRepository;
        private readonly IFleetService fleetService;
        private readonly IMasterService masterService;
        private readonly IAccountService accountService;
        private readonly IVehicleSqlLiteRepository vehicleSqlLiteRepository;
        private readonly IIncrementalSyncSqlLiteRepository incrementalSyncSqlLiteRepository;
        private readonly IAnalyticsService analyticsService;
        private readonly IVehicleDeletionService vehicleDeletionService;
        private readonly IVehiclePopulatorService vehiclePopulatorService;
        private readonly Domain.Interfaces.Platform.IPlatformService platformService;
        private readonly ITestInstructionHttpRepository testInstructionHttpRepository;
        private readonly ITestTrackedTireInspectionService _testTrackedTireInspectionService;
        private readonly IVehicleLastInspectionDatePopulator lastInspectionDatePopulator;

        /// <summary>
        /// Added to find difference between from inspection and normal sync when updating/inserting vehicle
        /// </summary>
        public bool IsFromInspectionSync = false;

        #region Constructor

        public VehicleService(IVehicleHttpRepository vehicleHttpRepository, IFleetService fleetService, IMasterService masterService, IIncrementalSyncSqlLiteRepository incrementalSyncSqlLiteRepository, IVehicleSqlLiteRepository vehicleSqlLiteRepository, IAccountService _accountService, Domain.Interfaces.Platform.IPlatformService platformService, IAnalyticsService analyticsService, IVehicleDeletionService vehicleDeletionService, IVehiclePopulatorService vehiclePopulatorService, IVehicleLastInspectionDatePopulator lastInpectionDatePopulator, ITestInstructionHttpRepository testInstructionHttpRepository, ITestTrackedTireInspectionService testTrackedTireInspectionService)
        {
            this.vehicleHttpRepository = vehicleHttpRepository;
            this.fleetService = fleetService;
            this.masterService = masterService;
            this.accountService = _accountService;
            this.incrementalSyncSqlLiteRepository = incrementalSyncSqlLiteRepository;
            this.vehicleSqlLiteRepository = vehicleSqlLiteRepository;
            this.platformService = platformService;
            this.analyticsService = analyticsService;
            this.vehicleDeletionService = vehicleDeletionService;
            this.vehiclePopulatorService = vehiclePopulatorService;
            this.testInstructionHttpRepository = testInstructionHttpRepository;
            _testTrackedTireInspectionService= testTrackedTireInspectionService;
            lastInspectionDatePopulator = lastInpectionDatePopulator;
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Passes vehicleId to sqllite repository to delete a vehicle from local DB
        /// </summary>
        /// <param name="vehicleId"></param>
        /// <returns></returns>
        public async Task<bool> DeleteVehicleAsync(int vehicleId)
        {
            return await vehicleSqlLiteRepository.DeleteVehicleAsync(vehicleId);
        }

        public async Task<bool> DeleteTirematicsSensorPositionMappingAsync(int id)
        {
            return await vehicleSqlLiteRepository.DeleteTirematicsSensorPositionMappingAsync(id);
        }

        /// <summary>
        /// Passes vehicleId to sqllite repository to delete vehicle inspection from local DB
        /// </summary>
        /// <param name="IndividualVehicleId"></param>
        /// <returns></returns>
        public async Task<int> DeleteVehicleInspectionLocalAsync(int IndividualVehicleId)
        {
            return await vehicleSqlLiteRepository.DeleteVehicleInspectionLocalAsync(IndividualVehicleId);
        }


        public async Task<int> DeleteVehicleLocalAsync(int VehicleId)
        {
            int intStatus = 0;
            // The fleet's vehicles are downloaded again only when a row was actually deleted and
            // the vehicle's fleet type can be found, so the local list catches up with the server
            // after the removal.
            intStatus =  await vehicleSqlLiteRepository.DeleteVehicleLocalAsync(VehicleId);
            
            if (intStatus > 0)
            {
                var fleetVehicleType = await fleetService.GetFleetVehicleTypeLocalAsync(VehicleId);
                if (fleetVehicleType != null)
                {
                    await DownloadAllVehiclesByFleetIdAsync(fleetVehicleType.FleetId);
                }
            }
            return intStatus;
        }

        /// <summary>
        /// Passes fleetId to http repository to get all vehicles default (property setting) for vehicle from url
        /// </summary>
        /// <param name="fleetId"></param>
        /// <returns></returns>
        public async Task DownloadAllFleetVehicleDefaultsAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // Downloads are incremental from the last stored date per fleet and table. The
                // date is advanced only when the server returns rows, so an empty response leaves
                // the next request starting from the same point.
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, GetTableName(TableName.FleetVehicleDefault));
                var fleetVehicleDefaultsPropertySetting = await vehicleHttpRepository.DownloadAllFleetVehicleDefaultsAsync(fleetId, lastDate);
                // Check if there are any results before continuing
                if (fleetVehicleDefaultsPropertySetting != null && fleetVehicleDefaultsPropertySetting.Count > 0)
                {
                    await vehicleSqlLiteRepository.SaveAllFleetVehicleDefaultsAsync(fleetVehicleDefaultsPropertySetting, lastDate);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, GetTableName(TableName.FleetVehicleDefault));
                }
            }
        }

        public async Task DownloadAllFleetVehicleDefaultStandardsAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, GetTableName(TableName.FleetVehicleDefaultStandard));
                var fleetVehicleDefaultStandards = await vehicleHttpRepository.DownloadAllFleetVehicleDefaultStandardsAsync(fleetId, lastDate);
                if (fleetVehicleDefaultStandards != null && fleetVehicleDefaultStandards.Count > 0)
                {
                    await vehicleSqlLiteRepository.SaveAllFleetVehicleDefaultStandardsAsync(fleetVehicleDefaultStandards, lastDate);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, GetTableName(TableName.FleetVehicleDefaultStandard));
                }
            }
        }

        public async Task DownloadTirematicsSensorPositionMappingByFleetIdAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, GetTableName(TableName.TirematicsSensorPositionMapping));
                var tirematicsSensorPositionMappingMappingList = await vehicleHttpRepository.DownloadTirematicsSensorPositionMappingByFleetIdAsync(fleetId, lastDate);
                if (tirematicsSensorPositionMappingMappingList != null && tirematicsSensorPositionMappingMappingList.Count > 0)
                {
                    await vehicleSqlLiteRepository.InsertUpdateTirematicsSensorPositionMapping(tirematicsSensorPositionMappingMappingList);
                    // Unlike the other downloads, this one passes lastDate to the log update.
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetIdForVehicle(fleetId, GetTableName(TableName.TirematicsSensorPositionMapping), lastDate);
                }
            }
        }

        public async Task DownloadAllVehiclesByFleetIdAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, GetTableName(TableName.Vehicle));
                var vehicles = await vehicleHttpRepository.DownloadAllVehiclesByFleetIdAsync(fleetId, lastDate);
                if (vehicles != null && vehicles.Count > 0)
                {
                    var vehicleStandards = new List<VehicleStandard>();
                    var vehicleAxleDetails = new List<VehicleAxleDetail>();

                    // Standards and axle details are downloaded for the whole fleet, not just for
                    // changed vehicles, and only when at least one vehicle changed.
                    var standards = await vehicleHttpRepository.DownloadVehicleStandardsByFleetAsync(fleetId);
                    var axles = await vehicleHttpRepository.DownloadVehicleAxleDetailByFleetAsync(fleetId);

                    // Add Default
                    vehicleStandards.AddRange(standards);
                    vehicleAxleDetails.AddRange(axles);
                    await vehicleSqlLiteRepository.SaveAllVehiclesByFleetIdAsync(fleetId, vehicles, vehicleStandards, vehicleAxleDetails, lastDate);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, GetTableName(TableName.Vehicle));
                }
            }
        }

        /// <summary>
        /// Passes basic parameter to http repository to get all vehicles properties from url and save it to sqllite repostitory to save in local DB
        /// </summary>
        /// <param name="depotId"></param>
        /// <returns></returns>
        public async Task DownloadVehiclesAsync(int? depotId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var vehicleLastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(GetTableName(TableName.Vehicle));

                var vehicles = await vehicleHttpRepository.DownloadVehiclesByDepotIdAsync(depotId, vehicleLastDate);
                var vehicleStandards = await vehicleHttpRepository.DownloadVehicleStandardsByDepotIdAsync(depotId, vehicleLastDate);
                var vehicleAxleDetails = await vehicleHttpRepository.DownloadVehicleAxleDetailsByDepotIdAsync(depotId, vehicleLastDate);
                // Check if there are any results before continuing
                if ((vehicles != null && vehicles.Count > 0) || (vehicleStandards != null && vehicleStandards.Count > 0))
                {
                    // Inserts the downloaded record into local DB. Deletes records that have been deleted in DB.
                    await vehicleSqlLiteRepository.SaveVehiclesAsync(depotId, vehicles, vehicleStandards, vehicleAxleDetails, vehicleLastDate);
                    // All three tables share the vehicle table's last date on the next request, so
                    // their dates are advanced together.
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(GetTableName(TableName.Vehicle));
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(GetTableName(TableName.VehicleStandard));
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(GetTableName(TableName.VehicleAxleDetail));
                }
            }
        }

        public async Task GetIndividualVehicleByIdAsync(int LocalIndividualVehicleId, string VehicleNumber, int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var individualVehicle = await vehicleHttpRepository.GetIndividualVehicleByIdAsync(LocalIndividualVehicleId, VehicleNumber, fleetId);

                // The server result is saved under the local id given, whether or not it is null.
                // Nothing happens while offline.
                await vehicleSqlLiteRepository.SaveIndividualVehicleByIdAsync(LocalIndividualVehicleId, individualVehicle);
            }
        }

        /// <summary>
        /// Passes vehicleTypeId to sqllite repository to get the maintenance policies from local DB
        /// </summary>
        /// <returns> default property settings for fleet</returns>
        public async Task<IReadOnlyCollection<FleetVehicleDefault>> GetMaintenancePoliciesByVehicleTypeId(int? vehicleTypeId)
        {
            return await vehicleSqlLiteRepository.GetMaintenancePoliciesByVehicleTypeId(vehicleTypeId);
        }

        /// <summary>
        /// Passes the given parameter to sqllite repository to get the maker/manufacturer list based on VehicleLayout.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="vehicleLayoutId"></param>
        /// <param name="vehicleTypeNewId"></param>
        /// <returns></returns>
        public async Task<IReadOnlyCollection<Maker>> GetMakersByLayoutAsync(VehicleLayoutType type, int vehicleLayoutId, int vehicleTypeNewId)
        {
            return await vehicleSqlLiteRepository.GetMakersByLayoutAsync(type, vehicleLayoutId, vehicleTypeNewId);
        }

        /// <summary>
        /// Passes makerId to sqllite repository to get all model data from local DB and return the values
        /// </summary>
        /// <param name="makerId"></param>
        /// <returns></returns> 
        public async Task<IReadOnlyCollection<Domain.Model.Model>> GetModelByMakerIdAsync(int? makerId)
        {
            return await vehicleSqlLiteRepository.GetModelsByMakerIdAsync(makerId);
        }

        /// <summary>
        /// Passes vehicleId and positionCode to sqllite repository to get data from local DB and return the values
        /// </summary>
        /// <returns></returns>         
        public async Task<TirematicsSensorPositionMapping> GetTirematicsSensorPositionMappingAsync(string positionCode, int vehicleId)
        {
            return await vehicleSqlLiteRepository.GetTirematicsSensorPositionMappingAsync(positionCode, vehicleId);
        }

        /// <summary>
        /// Passes tirematicsSensorPositionMappingId to sqllite repository to get data from local DB and return the values
        /// </summary>
        /// <returns></returns>         
        public async Task<TirematicsSensorPositionMapping> GetTirematicsSensorPositionMappingAsync(int id)
        {
            return await vehicleSqlLiteRepository.GetTirematicsSensorPositionMappingAsync(id);
        }

        public async Task<List<TirematicsSensorPositionMapping>> GetTirematicsSensorPositionMappingByVehicleIdAsync(int vehicleId)
        {
            return await vehicleSqlLiteRepository.GetTirematicsSensorPositionMappingByVehicleIdAsync(vehicleId);
        }

        /// <summary>
        /// Gets the next new tirematics sensor position mapping id from local DB
        /// </summary>
        /// <returns></returns>         
        public async Task<int> GetNextNewTirematicsSensorPositionMappingIdAsync()
        {
            return await vehicleSqlLiteRepository.GetNextNewTirematicsSensorPositionMappingIdAsync();
        }

        public async Task InsertTirematicsSensorPositionMapping(TirematicsSensorPositionMapping tirematicsSensorPositionMapping)
        {
            await vehicleSqlLiteRepository.InsertTirematicsSensorPositionMapping(tirematicsSensorPositionMapping);
        }

        public async Task InsertUpdateTirematicsSensorPositionMapping(List<TirematicsSensorPositionMapping> tirematicsSensorPositionMappingList)
        {
            await vehicleSqlLiteRepository.InsertUpdateTirematicsSensorPositionMapping(tirematicsSensorPositionMappingList);
        }

        /// <summary>
        /// Passes depotId to sqllite repository to get all new vehicles data from local DB and return the new vehicle list
        /// </summary>
        /// <param name="depotId"></param>
        /// <returns></returns>         
        public async Task<IReadOnlyCollection<Vehicle>> GetNewVehiclesAsync(int depotId)
        {
            return await vehicleSqlLiteRepository.GetNewVehiclesAsync(depotId);
        }

        /// <summary>
        /// Passes Nothing to sqllite repository to get the Next new vehicle id from local DB and return the new vehicle id value
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetNextNewVehicleIdAsync()
        {
            return await vehicleSqlLiteRepository.GetNextNewVehicleIdAsync();
        }

        /// <summary>
        /// Passes vehicleId to sqllite repository to get data from local DB and return the values
        /// </summary>
        /// <param name="vehicleId"></param>
        /// <returns></returns>
        public async Task<Vehicle> GetVehicleAsync(int vehicleId)
        {
            var vehicle = await vehicleSqlLiteRepository.GetVehicleAsync(vehicleId);
            if (vehicle != null)
            {
                // This assumes the fleet vehicle type exists locally for every stored vehicle; a
                // missing type would throw here.
                vehicle.VehicleLayoutId = (await fleetService.GetFleetVehicleTypeAsync(vehicle.FleetVehicleTypeId)).VehicleLayoutId;
                vehicle.HasMaintenancePolicy = (await GetVehicleStandardsByVehicleIdAsync(vehicle.Id)).Any();
            }
            // This is also called with a null vehicle when no row is found.
            lastInspectionDatePopulator.SetLastInspectionDateTimeText(accountService.CurrentUser, vehicle);
            return vehicle;
        }

        /// <summary>
        /// Passes vehicleId to sqllite repository to get data from local DB and return the values
        /// Different from GetVehicleAsync() in that it also gets the layout
        /// </summary>
        /// <param name="vehicleId"></param>
        /// <returns></returns>
        public async Task<Vehicle> GetVehicleWithLayoutAsync(int vehicleId, int fleetId)
        {
            var vehicle = await GetVehicleAsync(vehicleId);

            var user = accountService.CurrentUser;
            var vehicleLayout = await masterService.GetVehicleLayoutAsync();
            var mappingList = await fleetService.GetVehicleTypeNewVehicleLayoutMapping();
            var VehicleTypeList = await fleetService.GetAllFleetVehicleTypesAsync(fleetId, vehicleLayout);
            var makerList = await masterService.GetMakersAsync();
            var standards = await GetVehicleStandardsByVehicleIdAsync(vehicleId);

            return await vehiclePopulatorService.Populate(user, vehicleLayout, mappingList, VehicleTypeList, makerList, standards, vehicle);
        }

        /// <summary>
        /// Passes depotId and vehicleNumber to sqllite repository to get data from local DB and return the values
        /// </summary>
        /// <param name="depotId"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public async Task<Vehicle> GetVehicleByDepotAndNumberAsync(int? depotId, string number)
        {
            var vehicle = await vehicleSqlLiteRepository.GetVehicleByDepotAndNumberAsync(depotId, number);
            return vehicle;
        }

        /// <summary>
        /// Passes depotId to sqllite repository to get all vehicles data from local DB and return the vehicle list
        /// </summary>
        /// <param name="depotId"></param>
        /// <returns></returns>         
        public async Task<IReadOnlyCollection<Vehicle>> GetVehiclesByDepotAsync(int depotId)
        {
            return await vehicleSqlLiteRepository.GetVehiclesByDepotAsync(depotId);
        }

        public async Task<IReadOnlyCollection<Vehicle>> GetVehiclesByFleet(int fleetId)
        {
            return await vehicleSqlLiteRepository.GetVehiclesByFleet(fleetId, accountService.CurrentUser.LanguageCode);
        }

        public async Task<IReadOnlyCollection<Vehicle>> GetVehiclesBasedOnFleetVehicleTravellingStatus(int fleetId, int depotId)
        {

            var fleet = await fleetService.GetFleetByIdAsync(fleetId);
            IReadOnlyCollection<Vehicle> vehicles;
            // Travelling fleets list vehicles across the whole fleet; other fleets list only the
            // given depot.
            if (fleet.IsVehicleTravel)
            {
                vehicles = await GetVehiclesByFleet(fleetId);
            }
            else
            {
                vehicles = await GetVehiclesByDepotAsync(depotId);
            }
            return await vehiclePopulatorService.PopulateVehicles(vehicles, fleetId);
        }

        /// <summary>
        ///  Passes depotId to sqllite repository to get all vehicles data from local DB and return the vehicle list
        /// </summary>
        /// <param name="depotId"></param>
        /// <param name="fleetId"></param>
        /// <returns></returns>

        public async Task<IReadOnlyCollection<Vehicle>> GetVehiclesByDepotAsync(int depotId, int fleetId)
        {
            var vehicles = await GetVehiclesByDepotAsync(depotId);
            return await vehiclePopulatorService.PopulateVehicles(vehicles, fleetId);
        }

        private async Task<IReadOnlyCollection<Vehicle>> GetVehiclesByFleetAsync(int fleetId)
        {
            var vehicles = await GetVehiclesByFleet(fleetId);
            return await vehiclePopulatorService.PopulateVehicles(vehicles, fleetId);
        }

        /// <summary>
        /// Passes fleetId to sqllite repository to get all vehicles data from local DB and return the vehicle list VehicleListItem
        /// </summary>
        /// <param name="fleetId"></param>
        /// <returns></returns>         
        public async Task<IEnumerable<VehicleListItem>> GetVehicleListItemsByFleetAsync(int fleetId)
        {
            // Each item loads its layout photo asynchronously for the current theme. Task.WhenAll
            // keeps the source order in the result array.
            var taskResult = (await vehicleSqlLiteRepository.GetVehicleListItemsByFleet(fleetId, accountService.CurrentUser.LanguageCode)).Select(async (sv) =>
            {
                VehicleListItem vehicleListItem = new VehicleListItem();
                vehicleListItem.Id = sv.Id;
                vehicleListItem.Number = sv.Number;
                vehicleListItem.MakerName = sv.MakerName;
                vehicleListItem.VehicleTypeName = sv.VehicleTypeName;
                vehicleListItem.ImageSource = ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light ? await platformService.GetVehicleLayoutPhoto(sv.Photopath) : await platformService.GetVehicleLayoutPhoto(sv.PhotoPathDarkTheme);
                lastInspectionDatePopulator.SetLastInspectionDateTimeText(accountService.CurrentUser, vehicleListItem);
                return vehicleListItem;
            }).AsParallel();

            return await Task.WhenAll(taskResult);
        }

        /// <summary>
        /// Passes the parameter to the repository method and returns the list of vehicle standards
        /// </summary>
        /// <param name="vehicleId"></param>
        /// <returns></returns>
        public Task<List<VehicleStandard>> GetVehicleStandardsByVehicleIdAsync(int vehicleId)
        {
            return vehicleSqlLiteRepository.GetVehicleStandardsByVehicleIdAsync(vehicleId);
        }

        /// <summary>
        /// Passes the parameter to the repository method and returns the list of vehicle Axle Details
        /// </summary>
        /// <param name="vehicleId"></param>
        /// <returns></returns>
        public Task<List<VehicleAxleDetail>> GetVehicleAxleDetailsByVehicleAsync(int vehicleId)
        {
            return vehicleSqlLiteRepository.GetVehicleAxleDetailsAsync(vehicleId);
        }

        /// <summary>
        /// To check whether Fleet downloaded For given FleetId
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public async Task<bool> HasDownloadedFleet(int Id)
        {
            return await vehicleSqlLiteRepository.HasDownloadedFleet(Id);
        }

        /// <summary>
        /// To Get DataRefreshLog For Given FleetId
        /// </summary>
        /// <param name="fleetId"></param>
        /// <returns></returns>
        public async Task<DataRefreshLog> GetDataRefreshLog(int fleetId)
        {
            return await vehicleSqlLiteRepository.GetDataRefreshLog(fleetId);
        }

        /// <summary>
        /// Check whether vehicle is deletable or not for given individual vehicle Id
        /// </summary>
        /// <param name="individualVehicleId"></param>
        /// <returns>true or false</returns>
        public async Task<bool> IsDeletableIndividualVehicleOnlineAsync(int individualVehicleId)
        {
            return await vehicleHttpRepository.IsDeletableIndividualVehicleOnlineAsync(individualVehicleId);
        }

        /// <summary>
        /// Passes vehicle to sqllite repository to save and update vehicle from local DB
        /// </summary>
        /// <param name="vehicle"></param>
        /// <returns></returns>
        public async Task<bool> SaveVehicleAsync(Vehicle vehicle, List<VehicleStandard> vehicleStandards, List<VehicleAxleDetail> vehicleAxleDetails)
        {
            var result = false;
            // Nothing is saved, and false is returned, when the vehicle is null or has no
            // standards. A vehicle must always carry at least one standard.
            if (vehicle != null && vehicleStandards != null && vehicleStandards.Any())
            {
                // The duplicate check runs before any upload, so a clash already visible locally
                // never reaches the server.
                if (await IsDuplicateVehicleNumber(vehicle))
                {
                    throw new DuplicateRecordException();
                }

                // When offline, the vehicle is saved with IsUpdated set so a later DoSyncUpAsync
                // uploads it. When online, the server result is stored and IsUpdated is cleared.
                if (await platformService.IsConnectedToNetwork())
                {
                    var uploadResult = await vehicleHttpRepository.SaveVehicleAsync(vehicle, vehicleStandards, vehicleAxleDetails);

                    // A duplicate reported by the server surfaces as the same exception as the
                    // local check, so callers handle both cases the same way. Any other server
                    // error returns false and writes nothing locally.
                    if (uploadResult == null || uploadResult.HasError)
                    {
                        if (uploadResult?.ErrorType == "DuplicateRecord")
                        {
                            throw new DuplicateRecordException();
                        }
                        else
                        {
                            return false;
                        }
                    }

                    // A negative id marks a vehicle created offline; once the server accepts it,
                    // every local reference to the temporary id is rewritten to the server id
                    // before the temporary row is deleted, so nothing is left pointing at a row
                    // that no longer exists.
                    if (vehicle.Id < 0)
                    {
                        await vehicleSqlLiteRepository.ReplaceNewWithActualVehicleAsync(vehicle.Id, uploadResult.Id);
                        // Deleting the temporary row only after the references are swapped keeps
                        // dependent records attached. Swapping these two steps would leave them
                        // referring to a vanished id.
                        await DeleteVehicleAsync(vehicle.Id);
                        // The id changes before the standards and axles are restamped, so the rows
                        // saved locally below carry the server id.
                        vehicle.Id = uploadResult.Id;
                        UpdateStandardsWithVehicleId(vehicleStandards, uploadResult.Id);
                        UpdateAxlesWithVehicleId(vehicleAxleDetails, uploadResult.Id);
                        var fleet = await fleetService.GetFleetByDepotAsync(vehicle.DepotId);
                        await vehicleSqlLiteRepository.InsertDownSyncLog(uploadResult.Id, fleet.Id);
                    }

                    vehicle.LastUpdateBy = uploadResult.LastUpdatedBy;
                    vehicle.LastUpdateDateTime = uploadResult.LastUpdatedDateTime;
                    vehicle.LastUpdateDateTimeText = UtcDateForIncrementalSync.ToDateString(uploadResult.LastUpdatedDateTime);
                    vehicle.CreatedBy = uploadResult.CreatedBy;
                    vehicle.CreatedDateTime = uploadResult.CreatedDateTime;
                    vehicle.IsUpdated = false;
                }
                else
                {
                    UpdateStandardsWithVehicleId(vehicleStandards, vehicle.Id);
                    UpdateAxlesWithVehicleId(vehicleAxleDetails, vehicle.Id);
                    vehicle.IsUpdated = true;
                }

                result = await vehicleSqlLiteRepository.SaveVehicleLocallyAsync(vehicle, vehicleStandards, vehicleAxleDetails);
            }

            return result;

        }

        private void UpdateAxlesWithVehicleId(List<VehicleAxleDetail> vehicleAxleDetails, int vehicleId)
        {
            // Every detail gets a new IdTemp on each save, so rows saved earlier are not reused by
            // key.
            foreach (var axleDetail in vehicleAxleDetails)
            {
                //when update the record - need to assign new guid
                axleDetail.IdTemp = Guid.NewGuid().ToString();
                axleDetail.IndividualVehicleId = vehicleId;
            }
        }

        private void UpdateStandardsWithVehicleId(List<VehicleStandard> vehicleStandards, int vehicleId)
        {
            foreach (var Standard in vehicleStandards)
            {
                //when update the record - need to assign new guid
                Standard.IdTemp = Guid.NewGuid().ToString();
                Standard.IndividualVehicleId = vehicleId;
            }
        }

        /// <summary>
        /// Vehicle numbers must be unique across the whole fleet when vehicles travel between
        /// depots, and otherwise only within the vehicle's depot. The vehicle's own id is excluded
        /// so that re-saving an existing vehicle is not flagged.
        /// </summary>
        private async Task<bool> IsDuplicateVehicleNumber(Vehicle vehicle)
        {
            var fleetId = await fleetService.GetFleetIdByDepotIdAsync(vehicle.DepotId);
            var fleet = await fleetService.GetFleetByIdAsync(fleetId);
            var vehicles = await GetVehiclesByFleetAsync(fleetId);

            if (fleet.IsVehicleTravel)
                return vehicles?.Any(x => x.Number == vehicle.Number && x.Id != vehicle.Id) ?? false;
            return vehicles?.Any(x => x.Number == vehicle.Number && x.Id != vehicle.Id && x.DepotId == vehicle.DepotId) ?? false;
        }

        #endregion Public Methods

        public async Task<bool> IsSyncUpRequiredAsync()
        {
            return await vehicleSqlLiteRepository.IsSyncUpRequiredAsync();
        }

        public async Task<bool> IsSyncUpRequiredByvehicleIdAsync(int vehicleId)
        {
            return await vehicleSqlLiteRepository.IsSyncUpRequiredByvehicleIdAsync(vehicleId);
        }

        public async Task<bool> IsTirematicsSensorMappingSyncUpRequiredAsync()
        {
            return await vehicleSqlLiteRepository.IsTirematicsSensorMappingSyncUpRequiredAsync();
        }

        /// <summary>
        ///  Syncs Up odometer Reading(OdometerReading) records to the server.
        /// </summary>
        /// <returns></returns>        
        private async Task<List<Result>> DoSyncUpOdometerAsync(List<Result> Previousresult)
        {
            //Instantiate a list of the type result, this will capture all local odomater records that were not successfully synced
            List<Result> unsuccessfulResults = Previousresult;

            //Retieve all odometer readings that have the IsUpdated flag set to true from our local db
            var odoMeterReadingList = await vehicleSqlLiteRepository.GetOdometerReadingIsUpdated();

            //Check the odoMeterReadingList contains items
            if (odoMeterReadingList != null && odoMeterReadingList.Any())
            {
                //Pass each item of odoMeterReadingList in turn to the vehicle http respository for upload
                foreach (var odoMeterGroup in odoMeterReadingList)
                {
                    // The timestamp is serialised with the same formatter used for incremental
                    // sync before the upload.
                    odoMeterGroup.DateTimeString = UtcDateForIncrementalSync.ToDateString(odoMeterGroup.DateTime);
                    //Retreive the result of the upload attempt
                    var result = await vehicleHttpRepository.UploadOdoMeterReadingAsync(odoMeterGroup);
                    if (result != null && !result.HasError)
                    {
                        //If the reading is new, replace its temporary id with the returned Id
                        if (odoMeterGroup.Id < 0)
                        {
                            await vehicleSqlLiteRepository.ReplaceNewWithActualOdometerReadingId(odoMeterGroup.Id, result.Id);
                        }

                        // The reading is re-saved under the server id with IsUpdated cleared only
                        // when the old row was actually deleted; otherwise it stays as it is.
                        if (await vehicleSqlLiteRepository.DeleteOdoMeterReadingLocallyAsync(odoMeterGroup.Id) > 0)
                        {
                            odoMeterGroup.Id = result.Id;
                            odoMeterGroup.IsUpdated = false;
                            await vehicleSqlLiteRepository.SaveOdoMeterReadingLocallyAsync(odoMeterGroup);
                        }
                    }
                    else
                    {
                        //If not succeesful, add the item of type result to our list of results unsucceeded alright
                        unsuccessfulResults.Add(result);
                    }
                }
            }

            //Return the list
            return unsuccessfulResults;
        }
        /// <summary>
        /// Added to find difference between from inspection and normal sync when updating/inserting vehicle
        /// </summary>
        /// <param name="isFromInspectionSync"></param>

        public void SetIsFromInsectionSync(bool isFromInspectionSync)
        {
            this.IsFromInspectionSync = isFromInspectionSync;
        }

        private async Task UpdateVehicleIdonTestTrackedTireInspection(int oldvehicleId,int newVehicleId)
        {
            var testTrackedTireInspectionList = await _testTrackedTireInspectionService.GetTestTrackedTireInspectionByVehicleId(oldvehicleId);
            foreach (var item in testTrackedTireInspectionList)
            {

                item.IndividualVehicleId = newVehicleId;

                await _testTrackedTireInspectionService.SaveTestTrackedTireInspection(item);
            }
        }

        private async Task UpdateVehicleIdonTestTrackedTireOdometer(int oldvehicleId, int newVehicleId)
        {
            var testTrackedTireOdometerReadingList = await _testTrackedTireInspectionService.GetTestOdometerReadingsByVehicleId(oldvehicleId);
            foreach (var item in testTrackedTireOdometerReadingList)
            {

                item.IndividualVehicleId = newVehicleId;

                await _testTrackedTireInspectionService.SaveTestOdometerReadings(item);
            }
        }

        /// <summary>
        /// Syncs Up all saved vehicle inspections records to the server.
        /// </summary>
        /// <returns></returns>
        public async Task<List<Result>> DoSyncUpAsync()
        {
            //Instantiate a list of the type result, this will capture all local vehiclec that were not successfully synced
            List<Result> unsuccessfulResults = new List<Result>();

            //Retieve all Vehicles that have the IsUpdated flag set to true from our local db
            var vehicles = await vehicleSqlLiteRepository.LocallyModifiedVehiclesSyncUpAsync();

            //Check the vehicles contains items
            if (vehicles != null && vehicles.Any())
            {
                //Pass each item of vehicles in turn to the vehicle http respository for upload
                foreach (var vehicle in vehicles)
                {
                    var standards = await GetVehicleStandardsByVehicleIdAsync(vehicle.Id);
                    var vehicleAxleDetails = await vehicleSqlLiteRepository.GetVehicleAxleDetailsAsync(vehicle.Id);
                    //Retreive the result of the upload attempt
                    var result = await vehicleHttpRepository.UploadVehicleAsync(vehicle, standards, vehicleAxleDetails, IsFromInspectionSync);
                    // A null or failed result leaves the local vehicle untouched with IsUpdated
                    // still set, so it is retried on the next sync. The result itself, which may
                    // be null, is collected for the caller.
                    if (result != null && !result.HasError)
                    {
                        //If the vehicle is new, replace its temporary id with the returned Id
                        if (vehicle.Id < 0)
                        {
                            await vehicleSqlLiteRepository.ReplaceNewWithActualVehicleAsync(vehicle.Id, result.Id);
                            await UpdateVehicleIdonTestTrackedTireOdometer(vehicle.Id, result.Id);
                            await UpdateVehicleIdonTestTrackedTireInspection(vehicle.Id, result.Id);
                            // Odometer readings are synced only after their vehicle id has been
                            // swapped, so they are uploaded with the server vehicle id. Their
                            // failures are added to the same unsuccessfulResults list.
                            await DoSyncUpOdometerAsync(unsuccessfulResults);
                            var fleet = await fleetService.GetFleetByDepotAsync(vehicle.DepotId);

                            //now insert the result into the download log
                            DownSyncLog log = new DownSyncLog
                            {
                                LastDownload = Convert.ToDateTime(Utility.GetUpdatedDateTime()),
                                TableName = "TRACKEDTIREINSPECTION",
                                Module = "TRACKER",
                                VehicleId = result.Id,
                                FleetId = fleet.Id
                            };
                            // A down-sync log entry is recorded for the new server id and its
                            // fleet.
                            await vehicleSqlLiteRepository.InsertDownSyncLog(result.Id, fleet.Id);
                        }

                        // The local row is deleted and saved again under the server id, with
                        // IsUpdated cleared. Its standards and axle details are re-inserted
                        // pointing at that id.
                        if (await DeleteVehicleAsync(vehicle.Id))
                        {
                            vehicle.Id = result.Id;
                            vehicle.IsUpdated = false;
                            vehicle.LastUpdateBy = result.LastUpdatedBy;
                            vehicle.LastUpdateDateTime = result.LastUpdatedDateTime;
                            // This text uses the current culture's default format, whereas
                            // SaveVehicleAsync formats the same value with
                            // UtcDateForIncrementalSync.ToDateString.
                            vehicle.LastUpdateDateTimeText = result.LastUpdatedDateTime.ToString();
                            vehicle.CreatedBy = result.CreatedBy;
                            vehicle.CreatedDateTime = result.CreatedDateTime;

                            await vehicleSqlLiteRepository.SaveVehicleOnlyLocallyAsync(vehicle);

                            foreach (var standard in standards)
                            {
                                standard.IndividualVehicleId = vehicle.Id;
                            }

                            await vehicleSqlLiteRepository.InsertVehicleStandard(standards, vehicle);

                            foreach (var axleDetail in vehicleAxleDetails)
                            {
                                axleDetail.IndividualVehicleId = vehicle.Id;
                            }

                            await vehicleSqlLiteRepository.InsertVehicleAxleDetail(vehicleAxleDetails, vehicle);
                        }

                    }
                    else
                    {
                        //If not succeesful, add the item of type result to our list of results unsucceeded alright
                        unsuccessfulResults.Add(result);
                    }
                }
            }

            //Return the list
            return unsuccessfulResults;
        }

        /// <summary>
        /// Downloads all fleet vehicle size groups
        /// </summary>
        /// <returns></returns>
        public async Task DownloadAllFleetVehicleSizeGroups()
        {
            var fleetVehicleSizeGroups = await vehicleHttpRepository.DownloadAllFleetVehicleSizeGroups();
            var fleetVehicleSizes = await vehicleHttpRepository.DownloadAllFleetVehicleSizes();
            var fleetVehicleSizeGroupRefs = await vehicleHttpRepository.DownloadAllFleetVehicleSizeGroupRefs();
            // Groups may arrive repeated across fleets, so only the first group for each Id is
            // kept before the full replace (true) is saved.
            fleetVehicleSizeGroups = fleetVehicleSizeGroups.DistinctBy(group => group.Id).ToList();
            await vehicleSqlLiteRepository.SaveFleetVehicleSizeGroupsAsync(fleetVehicleSizeGroups, fleetVehicleSizes, fleetVehicleSizeGroupRefs, true);
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(GetTableName(TableName.FleetVehicleSizeGroup));
        }

        /// <summary>
        /// Downloads the fleet vehicle size groups of the given fleet
        /// </summary>
        /// <returns></returns>
        public async Task DownloadFleetVehicleSizeGroupsAsync(int fleetId)
        {
            var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, GetTableName(TableName.FleetVehicleSizeGroup));
            var fleetVehicleSizeGroups = await vehicleHttpRepository.DownloadFleetVehicleSizeGroupsAsync(fleetId, lastDate);
            var fleetVehicleSizes = await vehicleHttpRepository.DownloadFleetVehicleSizesAsync(fleetId, lastDate);
            var fleetVehicleSizeGroupRefs = await vehicleHttpRepository.DownloadFleetVehicleSizeGroupRefsAsync(fleetId, lastDate);
            // false marks an incremental merge per fleet rather than the full replace used by
            // DownloadAllFleetVehicleSizeGroups. The date is advanced even when nothing is
            // returned.
            await vehicleSqlLiteRepository.SaveFleetVehicleSizeGroupsAsync(fleetVehicleSizeGroups, fleetVehicleSizes, fleetVehicleSizeGroupRefs, false);
            await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, GetTableName(TableName.FleetVehicleSizeGroup));
        }

        /// <summary>
        /// Gets all fleet vehicle size groups which applies to specified fleet vehicle id.
        /// </summary>
        /// <param name="fleetVehicleId">The fleet vehicle identifier.</param>
        /// <returns></returns>
        public async Task<IReadOnlyCollection<FleetVehicleSizeGroup>> GetFleetVehicleSizeGroupsByFleetVehicleIdAsync(int fleetVehicleId)
        {
            return await vehicleSqlLiteRepository.GetFleetVehicleSizeGroupsByFleetVehicleIdAsync(fleetVehicleId);
        }

        /// <summary>
        /// Syncs down item(s) for specified table, gets count, and then passes list, result handler, and table name to sqllite repository to be processed and saved locally.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="httpCall"></param>
        /// <param name="resultHandler"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private async Task SyncItemAsync<T>(Func<Task<T>> httpCall, Func<T, Task> resultHandler, TableName tableName)
            where T : ICollection
        {
            var results = await httpCall();
            // The last download date is advanced only when the call returned rows; a null or empty
            // result leaves it unchanged.
            if (results?.Count > 0)
            {
                await resultHandler(results);
                await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(GetTableName(tableName));
            }
        }

        public async Task<VehicleLayoutMountingPosition> GetVehicleLayoutMountingPositionAsync(int vehicleId, string mountingPositionCode)
        {
            return await vehicleSqlLiteRepository.GetVehicleLayoutMountingPositionAsync(vehicleId, mountingPositionCode);
        }

		public async Task<Result> UpdateTirematicSensor(List<TirematicsSensorPositionMapping> tirematicSensorList)
        {
            return await vehicleHttpRepository.UpdateTirematicSensor(tirematicSensorList);
        }

        /// <summary>
        /// Sets the updated vehicles data.
        /// </summary>
        /// <param name="upSyncModel">The up synchronize model.</param>
        /// <returns></returns>
        public async Task SetUpdatedVehiclesData(UpSyncModel upSyncModel)
        {
            //Retieve all Vehicles that have the IsUpdated flag set to true from our local db
            var vehicles = await vehicleSqlLiteRepository.LocallyModifiedVehiclesSyncUpAsync();

            //Check the vehicles contains items
            if (vehicles != null && vehicles.Any())
            {
                //Pass each item of vehicles in turn to the vehicle http respository for upload
                var vehicleUploads = new List<VehicleUpload>();
                foreach (var vehicle in vehicles)
                {
                    var standards = await GetVehicleStandardsByVehicleIdAsync(vehicle.Id);
                    var vehicleAxleDetails = await vehicleSqlLiteRepository.GetVehicleAxleDetailsAsync(vehicle.Id);

                    var vehicleUpload = new VehicleUpload
                    {
                        Vehicle = vehicle,
                        VehicleStandards = standards,
                        VehicleAxleDetails = vehicleAxleDetails
                    };
                    vehicleUploads.Add(vehicleUpload);
                }

                // The uploads are only staged on the model here; local rows are updated later in
                // DoProcessUpSyncResponse or ProcessUpSyncFailed. With no modified vehicles the
                // model is left as it was.
                upSyncModel.VehicleSyncModel.VehicleUploads = vehicleUploads;
            }
        }


        /// <summary>
        /// Sets the updated vehicles data.
        /// </summary>
        /// <param name="upSyncModel">The up synchronize model.</param>
        /// <returns></returns>
        public async Task SetUpdatedVehiclesDataByVehicleId(UpSyncModel upSyncModel, int individualVehicleId)
        {
            //Retieve all Vehicles that have the IsUpdated flag set to true from our local db
            var vehicles = await vehicleSqlLiteRepository.LocallyModifiedVehiclesSyncUpByVehicleIdAsync (individualVehicleId);

            //Check the vehicles contains items
            if (vehicles != null && vehicles.Any())
            {
                //Pass each item of vehicles in turn to the vehicle http respository for upload
                var vehicleUploads = new List<VehicleUpload>();
                foreach (var vehicle in vehicles)
                {
                    var standards = await GetVehicleStandardsByVehicleIdAsync(vehicle.Id);
                    var vehicleAxleDetails = await vehicleSqlLiteRepository.GetVehicleAxleDetailsAsync(vehicle.Id);

                    var vehicleUpload = new VehicleUpload
                    {
                        Vehicle = vehicle,
                        VehicleStandards = standards,
                        VehicleAxleDetails = vehicleAxleDetails
                    };
                    vehicleUploads.Add(vehicleUpload);
                }

                upSyncModel.VehicleSyncModel.VehicleUploads = vehicleUploads;
            }
        }

        /// <summary>
        /// SaveVehicleUploadResponse in sqlite
        /// </summary>
        /// <param name="vehicleSyncResponseModel"></param>
        /// <returns></returns>
        public async Task DoProcessUpSyncResponse(VehicleSyncResponseModel vehicleSyncResponseModel)
        {
            if (vehicleSyncResponseModel.VehicleUploadResponses != null && vehicleSyncResponseModel.VehicleUploadResponses.Any())
            {
                await ProcessVehicleUploadData(vehicleSyncResponseModel.VehicleUploadResponses);
            }
        }

        /// <summary>
        /// Processes the Vehicle upload data.
        /// </summary>
        /// <param name="vehicleUploadResponseModels">The vehicle upload response models.</param>
        /// <returns></returns>
        private async Task ProcessVehicleUploadData(List<VehicleUploadResponse> vehicleUploadResponseModels)
        {
            foreach (var VehicleUploadResponse in vehicleUploadResponseModels)
            {
                if (VehicleUploadResponse.IsSuccess)
                {
                    // The row under the local id is replaced by the uploaded vehicle, which is
                    // expected to carry its server id. Standards and axles get fresh IdTemps and
                    // that id, and untracked inspection data is moved from the local id to the new
                    // one.
                    if (await DeleteVehicleAsync(VehicleUploadResponse.LocalRecordId))
                    {
                        if (VehicleUploadResponse.vehicleUpload != null)
                        {
                            await vehicleSqlLiteRepository.SaveVehicleOnlyLocallyAsync(VehicleUploadResponse.vehicleUpload.Vehicle);
                            foreach (var standard in VehicleUploadResponse.vehicleUpload.VehicleStandards)
                            {
                                standard.IdTemp = Guid.NewGuid().ToString();
                                standard.IndividualVehicleId = VehicleUploadResponse.vehicleUpload.Vehicle.Id;
                            }

                            await vehicleSqlLiteRepository.InsertVehicleStandard(VehicleUploadResponse.vehicleUpload.VehicleStandards, VehicleUploadResponse.vehicleUpload.Vehicle);

                            foreach (var axleDetail in VehicleUploadResponse.vehicleUpload.VehicleAxleDetails)
                            {
                                axleDetail.IdTemp = Guid.NewGuid().ToString();
                                axleDetail.IndividualVehicleId = VehicleUploadResponse.vehicleUpload.Vehicle.Id;
                            }

                            await vehicleSqlLiteRepository.InsertVehicleAxleDetail(VehicleUploadResponse.vehicleUpload.VehicleAxleDetails, VehicleUploadResponse.vehicleUpload.Vehicle);
                            await vehicleSqlLiteRepository.UpdateUntrackedInspectionInfoForNewlySyncedVehicle(VehicleUploadResponse.LocalRecordId, VehicleUploadResponse.vehicleUpload.Vehicle.Id);
                        }
                    }
                }
            }
        }

        public async Task UpdateVehicleReferenceToYardCheck(int oldId, int newId)
        {
            var vehiclesToUpdate = await vehicleSqlLiteRepository.GetVehiclesCreatedDuringYardCheckWithId(oldId);
            // Vehicles created during the yard check at the old id are repointed to the new id in
            // one batch update.
            vehiclesToUpdate.ForEach(v => v.CreatedDuringInspectionId = newId);
            await vehicleSqlLiteRepository.UpdateVehiclesAsync(vehiclesToUpdate);
        }

        public async Task DeleteVehicleAddedDuringYardCheck(Vehicle vehicle)
        {
            // The vehicle is deleted only when CanDelete is set; otherwise the call does nothing.
            if (vehicle.CanDelete)
            {
                await vehicleDeletionService.DeleteVehicle(vehicle);
            }
        }

        private async Task<IEnumerable<TirematicsSensorPositionMapping>> GetIndividualVehicleTirematicsSensorPositionMappingsAsync(int individualVehicleId)
        {
            return await vehicleHttpRepository.GetIndividualVehicleTirematicsSensorPositionMappingsAsync(individualVehicleId);
        }

        public async Task<Vehicle> GetVehicleBasedOnTrackedTireNumber(int trackedTireId)
        {
            var vehicle = await vehicleSqlLiteRepository.GetVehicleBasedOnTrackedTireNumber(trackedTireId);
            if (vehicle != null)
            {
                vehicle.VehicleLayoutId = (await fleetService.GetFleetVehicleTypeAsync(vehicle.FleetVehicleTypeId)).VehicleLayoutId;
            }

            return vehicle;
        }

        public async Task DownloadLatestTirematicsSensorPositionMappingsAsync(int depotId, int individualVehicleId)
        {
            var latestSensorMappings =
                await vehicleHttpRepository.GetIndividualVehicleTirematicsSensorPositionMappingsAsync(depotId, individualVehicleId);
            // Local mappings are replaced only when the server returns at least one, so an empty
            // reply keeps the current mappings.
            if (!latestSensorMappings.Any())
            {
                return;
            }

            // The vehicle's old mappings are deleted first, so mappings removed on the server do
            // not linger locally.
            await vehicleSqlLiteRepository.DeleteTirematicsSensorPositionMappingByVehicleIdAsync(individualVehicleId);
            await vehicleSqlLiteRepository.InsertUpdateTirematicsSensorPositionMapping(latestSensorMappings.ToList());
        }

        public async Task<string> GetVehicleStructureName(int? vehicleTypeNewId, int vehicleLayoutId)
        {
            return await vehicleSqlLiteRepository.GetVehicleStructureName(vehicleTypeNewId, vehicleLayoutId);
        }

        public async Task UpdateVehicleLastInspectionDate(int vehicleId, DateTime inspectionDate)
        {
            await vehicleSqlLiteRepository.UpdateVehicleLastInspectionDate(vehicleId, inspectionDate);
        }

        public async Task DownloadVehiclesByTestInstructionIdAsync(int testInstructionId)
        {
            var vehicles = await testInstructionHttpRepository.DownloadAllVehiclesByTestIinstructionIdAsync(testInstructionId);
            await vehicleSqlLiteRepository.SaveVehiclesAsync(vehicles);
        }

        public async Task<bool> CheckIsTirematicsEquippedVehicleAsync(int vehicleId)
        {
            return await vehicleSqlLiteRepository.CheckIsTirematicsEquippedVehicleAsync(vehicleId);
        }

        public async Task<IReadOnlyCollection<UntrackedInspectionVehicleListItem>> GetUntrackedInspectionVehicleListItemsAsync(int depotId)
        {
            var vehicleListItems = await vehicleSqlLiteRepository.GetUntrackedInspectionVehicleListItemsAsync(depotId);

            var vehicleCulture = new CultureInfo(accountService.CurrentUser.LanguageCode);
            // Items are filled in parallel; each call writes only to its own item.
            Parallel.ForEach(vehicleListItems, v => 
            {
                lastInspectionDatePopulator.SetLastInspectionDateTimeText(accountService.CurrentUser, v);
            });
            return vehicleListItems;
        }

        public async Task<UntrackedInspectionVehicleListItem> GetUntrackedInspectionVehicleListItemAsync(int vehicleId)
        {
            var vehicle = await vehicleSqlLiteRepository.GetUntrackedInspectionVehicleListItemAsync(vehicleId);
            if (vehicle != null)
            {
                lastInspectionDatePopulator.SetLastInspectionDateTimeText(accountService.CurrentUser, vehicle);
            }
            return vehicle;
        }

        public async Task<IEnumerable<Vehicle>> GetVehiclesByFleetWithVehiclesTravelAndNumber(int fleetId, int depotId, string searchText)
        {
            var resultVehicles = await vehicleSqlLiteRepository.GetVehiclesByFleetWithVehiclesTravelAndNumber(fleetId, depotId, accountService.CurrentUser.LanguageCode, searchText);
            return await vehiclePopulatorService.PopulateVehicles(resultVehicles.ToList(), fleetId);
        }

        public async Task<IEnumerable<Vehicle>> GetVehiclesWithIds(int fleetId, params int[] individualVehicleIds)
        {
            var resultVehicles = (await vehicleSqlLiteRepository.GetVehiclesWithIds(individualVehicleIds)).ToList();
            return await vehiclePopulatorService.PopulateVehicles(resultVehicles.ToList(), fleetId);
        }

        public async Task ProcessUpSyncFailed(VehicleSyncModel vehicleSyncModel)
        {
            if (vehicleSyncModel == null)
            {
                return;
            }
            foreach (var vehicleUpload in vehicleSyncModel.VehicleUploads)
            {
                if (vehicleUpload.Vehicle != null)
                {
                    // If the batch upload fails, vehicles created offline (negative id) are
                    // dropped. Existing vehicles have IsUpdated cleared on the vehicle and its
                    // standards, so they are not resent.
                    if (vehicleUpload.Vehicle.Id < 0)
                    {
                        await vehicleSqlLiteRepository.DeleteVehicleAsync(vehicleUpload.Vehicle.Id);
                    }
                    else
                    {
                        vehicleUpload.Vehicle.IsUpdated = false;
                        vehicleUpload.VehicleStandards.ToList().ForEach(std => std.IsUpdated = false);
                        await vehicleSqlLiteRepository.SaveVehicleLocallyAsync(vehicleUpload.Vehicle, vehicleUpload.VehicleStandards, vehicleUpload.VehicleAxleDetails);
                    }
                }
            }
        }
        /// <summary>
        /// Downloads every vehicle the user can see, with their standards and axle details, and
        /// stores them; vehicles with unsent local edits keep the local copy.
        /// </summary>
        public async Task DownloadAllVehiclesAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var vehicles = await GetLatestVehicles() ?? new List<Vehicle>();
                var vehicleStandards = await GetLatestVehicleStandards() ?? new List<VehicleStandard>();
                var vehicleAxleDetails = await GetLatestVehicleAxleDetails() ?? new List<VehicleAxleDetail>();

                // Vehicles first: the standards and axle details of locally edited vehicles are
                // kept by looking those vehicles up.
                await vehicleSqlLiteRepository.SaveAllVehiclesAsync(vehicles);
                await vehicleSqlLiteRepository.SaveAllVehicleStandardsAsync(vehicleStandards);
                await vehicleSqlLiteRepository.SaveAllVehicleAxleDetailsAsync(vehicleAxleDetails);
                await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(GetTableName(TableName.Vehicle));
            }
        }

        private async Task<List<Vehicle>> GetLatestVehicles()
        {
            return await vehicleHttpRepository.DownloadAllVehiclesAsync();
        }

        private async Task<List<VehicleStandard>> GetLatestVehicleStandards()
        {
            return await vehicleHttpRepository.DownloadAllVehicleStandardsAsync();
        }

        private async Task<List<VehicleAxleDetail>> GetLatestVehicleAxleDetails()
        {
            return await vehicleHttpRepository.DownloadAllVehicleAxleDetailsAsync();
        }


    }
}
