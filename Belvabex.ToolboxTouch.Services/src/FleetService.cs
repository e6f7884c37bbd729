/*
 * Keeps fleet records in a local SQLite store in step with a server. The records are fleet vehicle
 * types, fleet new tires, retreads, depots, fleets, retread and new-tire product suggestions, and
 * fleet visits. Most save methods follow one pattern: when the platform reports a network
 * connection they upload the record, and on success they swap a negative local Id for the server's
 * Id, copy the server's audit fields and clear IsUpdated. Offline, they mark the record IsUpdated
 * so a later sync can send it. Most save methods then write the record locally and return that
 * write's result. The getters and next-Id methods pass straight through to the SQLite repository.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using PCLStorage;

namespace Belvabex.ToolboxTouch.Services
{
    public partial class FleetService : SyncableService, IFleetService
    {
        private readonly IFleetSqlLiteRepository fleetSqlLiteRepository;
        private readonly IFleetHttpRepository fleetHttpRepository;
        private readonly IPlatformService platformService;
        private readonly IAccountService accountService;
        private readonly IAnalyticsService analyticsService;
        private readonly IIncrementalSyncSqlLiteRepository incrementalSyncSqlLiteRepository;
        private readonly IVehicleHttpRepository vehicleHttpRepository;
        private readonly IVehicleSqlLiteRepository vehicleSqlLiteRepository;
        private readonly ITirematicsService tirematicsService;
        private readonly IUntrackedInspectionServiceHttpRepository untrackedInspectionServiceHttpRepository;
        private readonly IUntrackedInspectionSqlLiteRepository untrackedInspectionSqlLiteRepository;
        private readonly ITrackedTireHttpRepository trackedTireHttpRepository;
        private readonly ITrackedTireSqlLiteRepository trackedTireSqlLiteRepository;
        private readonly ITestInstructionHttpRepository testInstructionHttpRepository;
        private readonly IMasterSqlLiteRepository masterSqlLiteRepository;

        /// <summary>
        /// The resource loader is used only here, to fetch the localized "LoadingFleets" caption
        /// (falling back to "Loading Fleets"), and is not stored. The caption and the
        /// "MasterAndFleetsDownSyncTimer" key go to the base sync service; every other dependency
        /// is kept in a field.
        /// </summary>
        public FleetService(
            IFleetSqlLiteRepository fleetSqlLiteRepository,
            IFleetHttpRepository fleetHttpRepository,
            IPlatformService platformService,
            IAccountService accountService,
            IAnalyticsService analyticsService,
            IResourceLoader resourceLoader,
            IIncrementalSyncSqlLiteRepository incrementalSyncSqlLiteRepository,
            IVehicleHttpRepository vehicleHttpRepository,
            IVehicleSqlLiteRepository vehicleSqlLiteRepository,
            ITirematicsService tirematicsService,
            IUntrackedInspectionServiceHttpRepository untrackedInspectionServiceHttpRepository,
            IUntrackedInspectionSqlLiteRepository untrackedInspectionSqlLiteRepository,
            ITrackedTireHttpRepository trackedTireHttpRepository,
            ITrackedTireSqlLiteRepository trackedTireSqlLiteRepository,
            ITestInstructionHttpRepository testInstructionHttpRepository,
            IMasterSqlLiteRepository masterSqlLiteRepository)
                : base(analyticsService, resourceLoader.GetString("LoadingFleets", "Loading Fleets"), "MasterAndFleetsDownSyncTimer")
        {
            this.fleetSqlLiteRepository = fleetSqlLiteRepository;
            this.fleetHttpRepository = fleetHttpRepository;
            this.platformService = platformService;
            this.accountService = accountService;
            this.analyticsService = analyticsService;
            this.incrementalSyncSqlLiteRepository = incrementalSyncSqlLiteRepository;
            this.vehicleHttpRepository = vehicleHttpRepository;
            this.vehicleSqlLiteRepository = vehicleSqlLiteRepository;
            this.tirematicsService = tirematicsService;
            this.untrackedInspectionServiceHttpRepository = untrackedInspectionServiceHttpRepository;
            this.untrackedInspectionSqlLiteRepository = untrackedInspectionSqlLiteRepository;
            this.trackedTireHttpRepository = trackedTireHttpRepository;
            this.trackedTireSqlLiteRepository = trackedTireSqlLiteRepository;
            this.testInstructionHttpRepository = testInstructionHttpRepository;
            this.masterSqlLiteRepository = masterSqlLiteRepository;
        }

        /// <summary>
        /// Returns false for a null vehicle type and throws DuplicateRecordException when a new one
        /// clashes with a stored record. Otherwise the return value is the local write's result,
        /// both after a successful upload and after an offline save.
        /// </summary>
        public async Task<bool> SaveFleetVehicleAsync(FleetVehicleType fleetVehicle)
        {
            var isSaveSuccess = false;
            if (fleetVehicle != null)
            {
                // A negative Id marks a record the server has not yet assigned an Id to, and only
                // such new records are checked for a local duplicate; records with a server Id
                // skip the check.
                if (fleetVehicle.Id < 0)
                {
                    var duplicateFleetVehicle = await fleetSqlLiteRepository.CheckDuplicateFleetVehicle(fleetVehicle);
                    if (duplicateFleetVehicle != null)
                    {
                        throw new DuplicateRecordException();
                    }
                }

                // The connectivity check decides between the upload path, where audit fields come
                // from the server, and the offline path, where they come from the current user and
                // the device clock.
                var isConnectedToNetwork = await platformService.IsConnectedToNetwork();
                if (isConnectedToNetwork)
                {
                    var result = await fleetHttpRepository.UploadFleetVehicleAsync(fleetVehicle);
                    // A null result or a server error returns false before result is read below.
                    if (result == null || result.HasError)
                    {
                        return false;
                    }
                    else
                    {
                        // The order matters here: references to the temporary Id are first
                        // rewritten to the server Id, then the temporary row is deleted, then the
                        // object takes the server Id so the local save below writes it under the
                        // real key. Example: a record saved offline as -3 that the server accepts
                        // as 1042 has its references moved from -3 to 1042, row -3 removed, and is
                        // stored as 1042.
                        if (fleetVehicle.Id < 0)
                        {
                            await fleetSqlLiteRepository.ReplaceNewWithActualFleetVehicleTypeIdAsync(fleetVehicle.Id, result.Id);
                            await fleetSqlLiteRepository.DeleteFleetVehicleAsync(fleetVehicle.Id);
                            fleetVehicle.Id = result.Id;
                        }

                    }
                    fleetVehicle.LastUpdateBy = result.LastUpdatedBy;
                    // The server timestamp is converted to UTC, formatted by
                    // UtcDateForIncrementalSync.ToDateString and parsed back with the "yyyy-MM-dd
                    // HH:mm:ss.fff" pattern. This keeps millisecond precision only and gives a
                    // DateTime with Unspecified kind. ParseExact throws FormatException if the
                    // formatted string does not match that pattern exactly, so the two formats
                    // must stay in agreement.
                    var lastUpdateDateTimeString = UtcDateForIncrementalSync.ToDateString(result.LastUpdatedDateTime.ToUniversalTime());
                    fleetVehicle.LastUpdateDateTime = DateTime.ParseExact(lastUpdateDateTimeString, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    fleetVehicle.CreatedBy = result.CreatedBy;
                    fleetVehicle.CreatedDateTime = result.CreatedDateTime;
                    // IsUpdated false records that the local copy now matches what the server
                    // holds.
                    fleetVehicle.IsUpdated = false;
                }
                else
                {
                    // Offline, IsUpdated true queues the record for a later upload. Both the
                    // created and the last-update fields take the current user's name and
                    // DateTime.Now, which is local time rather than UTC.
                    fleetVehicle.IsUpdated = true;
                    fleetVehicle.LastUpdateBy = accountService.CurrentUser.UserName;
                    fleetVehicle.LastUpdateDateTime = DateTime.Now;
                    fleetVehicle.CreatedBy = accountService.CurrentUser.UserName;
                    fleetVehicle.CreatedDateTime = DateTime.Now;

                }
                isSaveSuccess = await fleetSqlLiteRepository.SaveFleetVehicleLocallyAsync(fleetVehicle);
            }
            return isSaveSuccess;
        }


        private async Task<List<FleetNewTire>> GetFleetNewTiresAsync(int fleetId)
        {
            return await fleetSqlLiteRepository.GetFleetNewTiresAsync(fleetId);
        }
        /// <summary>
        /// Loads the fleet's new tires and removes the one whose Id matches the fleet's
        /// unknown-casing record, if any. Example: for tires with Ids 5, 8 and 12 and an
        /// unknown-casing record with Id 8, the result holds 5 and 12. Only the first entry with
        /// that Id is removed.
        /// </summary>
        public async Task<List<FleetNewTire>> GetFleetNewTiresWithoutUnknownCasingAsync(int fleetId)
        {
            var fleetNewTires = await GetFleetNewTiresAsync(fleetId);

            var unknownCasingId =await GetUnknownFleetNewTireId(fleetId);
            // A null lookup result, or no tire with that Id in the list, returns the list
            // unchanged.
            if(unknownCasingId !=null && fleetNewTires.Any(f=> f.Id == unknownCasingId.Id))
            {
                fleetNewTires.Remove(fleetNewTires.FirstOrDefault(f => f.Id == unknownCasingId.Id)); 
            }

            return fleetNewTires;
        }
        public async Task<List<FleetContact>> GetFleetContactsAsync(int fleetId)
        {
            return await fleetSqlLiteRepository.GetFleetContactsAsync(fleetId);
        }

        public async Task<FleetContact> GetFleetContactByIdAsync(int fleetContactId)
        {
            return await fleetSqlLiteRepository.GetFleetContactByIdAsync(fleetContactId);
        }

        private async Task<int> DeleteFleetNewTireAsync(int fleetNewTireId)
        {
            return await fleetSqlLiteRepository.DeleteFleetNewTireAsync(fleetNewTireId);
        }

        private async Task<int> DeleteFleetDepotAsync(int fleetDepotId)
        {
            return await fleetSqlLiteRepository.DeleteFleetDepotAsync(fleetDepotId);
        }

        public async Task<List<FleetRetread>> GetFleetRetreadsAsync(int fleetId)
        {
            return await fleetSqlLiteRepository.GetFleetRetreadsAsync(fleetId);
        }


        private async Task<int> DeleteFleetRetreadAsync(int fleetRetreadId)
        {
            return await fleetSqlLiteRepository.DeleteFleetRetreadAsync(fleetRetreadId);
        }


        public async Task<int> GetNextRetreadProductIdAsync()
        {
            return await fleetSqlLiteRepository.GetNextRetreadProductIdAsync();
        }

        public async Task<int> GetNextNewTireProductPendingIdAsync()
        {
            return await fleetSqlLiteRepository.GetNextNewTireProductPendingIdAsync();
        }

        public async Task<int> GetNextRetreadProductPendingIdAsync()
        {
            return await fleetSqlLiteRepository.GetNextRetreadProductPendingIdAsync();
        }

        public async Task<int> GetNextNewFleetNewTireIdAsync()
        {
            return await fleetSqlLiteRepository.GetNextNewFleetNewTireIdAsync();
        }

        public async Task<int> GetNextNewFleetDepotIdAsync()
        {
            return await fleetSqlLiteRepository.GetNextNewFleetDepotIdAsync();
        }

        public async Task<int> GetFleetIdByDepotIdAsync(int? depotId)
        {
            return await fleetSqlLiteRepository.GetFleetIdByDepotIdAsync(depotId);
        }

        /// <summary>
        /// Unlike the vehicle-type save, every new tire is checked for a local duplicate, whatever
        /// its Id, and a match throws before any network call.
        /// </summary>
        public async Task<bool> SaveFleetNewTireAsync(FleetNewTire fleetNewTire)
        {
            bool isSaveSuccess = false;
            if (fleetNewTire != null)
            {

                var isExist = await fleetSqlLiteRepository.IsFleetNewTireExistOnLocallyAsync(fleetNewTire);
                if (isExist)
                {
                    throw new DuplicateRecordException();
                }

                // Online, the server result decides what happens. Offline, the tire is stamped
                // with the current user and local time and flagged for a later upload.
                bool isConnectedToNetwork = await platformService.IsConnectedToNetwork();
                if (isConnectedToNetwork)
                {
                    var result = await fleetHttpRepository.UploadFleetNewTireAsync(fleetNewTire);
                    // A server error whose ErrorType is "DuplicateRecord" throws the same
                    // exception as a local duplicate, so callers can handle both in one place. Any
                    // other server error returns false with nothing written locally.
                    if (result?.HasError == true && result.ErrorType.Equals("DuplicateRecord"))
                    {
                        throw new DuplicateRecordException();
                    }
                    else if (result?.HasError == true)
                        return isSaveSuccess;
                    else
                    {
                        // References to the temporary negative Id are rewritten to the server Id
                        // before the temporary row is deleted, and the save below then stores the
                        // tire under the server Id.
                        if (fleetNewTire.Id < 0)
                        {
                            await fleetSqlLiteRepository.ReplaceNewWithActualFleetNewTireAsync(fleetNewTire.Id, result.Id);
                            await DeleteFleetNewTireAsync(fleetNewTire.Id);
                            fleetNewTire.Id = result.Id;
                        }
                    }
                    // Unlike the vehicle-type save, the server's last-update time is copied as
                    // received, with no UTC round trip.
                    fleetNewTire.LastUpdateBy = result.LastUpdatedBy;
                    fleetNewTire.LastUpdateDateTime = result.LastUpdatedDateTime;
                    fleetNewTire.CreatedBy = result.CreatedBy;
                    fleetNewTire.CreatedDateTime = result.CreatedDateTime;
                    fleetNewTire.IsUpdated = false;
                }
                else
                {
                    fleetNewTire.IsUpdated = true;
                    fleetNewTire.LastUpdateBy = accountService.CurrentUser.UserName;
                    fleetNewTire.LastUpdateDateTime = DateTime.Now;
                    fleetNewTire.CreatedBy = accountService.CurrentUser.UserName;
                    fleetNewTire.CreatedDateTime = DateTime.Now;
                }

                isSaveSuccess = await fleetSqlLiteRepository.SaveFleetNewTireLocallyAsync(fleetNewTire);

            }
            return isSaveSuccess;
        }

        /// <summary>
        /// A depot is written locally only on the upload path. Offline, or for a null depot,
        /// nothing is stored and false is returned, and no IsUpdated flag or audit field is set
        /// here.
        /// </summary>
        public async Task<bool> SaveFleetDepotAsync(Depot Depot)
        {
            bool success = false;
            if (Depot != null)
            {


                if ((await platformService.IsConnectedToNetwork()))
                {
                    var result = await fleetHttpRepository.UploadFleetDepotAsync(Depot);
                    // After a server error, false is returned and nothing is saved locally.
                    if (result != null && result.HasError)
                    {
                        return false;
                    }

                    else
                    {
                        // As with tires, references to the negative Id move to the server Id
                        // before the temporary row is deleted.
                        if (Depot.Id < 0)
                        {
                            await fleetSqlLiteRepository.ReplaceNewWithActualFleetDepotAsync(Depot.Id, result.Id);
                            await DeleteFleetDepotAsync(Depot.Id);
                            Depot.Id = result.Id;
                        }
                    }
                    success = await fleetSqlLiteRepository.SaveFleetDepotLocallyAsync(Depot);
                }
            }
            return success;
        }

        public async Task<FleetRetread> GetFleetRetreadByIdAsync(int fleetRetreadId)
        {
            return await fleetSqlLiteRepository.GetFleetRetreadByIdAsync(fleetRetreadId);
        }

        public async Task<FleetNewTire> GetUnknownFleetNewTireId(int fleetId)
        {
            return await fleetSqlLiteRepository.GetUnknownFleetNewTireId(fleetId);
        }
        public async Task<FleetNewTire> GetFleetNewTireByIdAsync(int fleetNewTireId)
        {
            return await fleetSqlLiteRepository.GetFleetNewTireByIdAsync(fleetNewTireId);
        }

        public async Task<Depot> GetFleetDepotsByIdAsync(int fleetDepotId)
        {
            return await fleetSqlLiteRepository.GetFleetDepotsByIdAsync(fleetDepotId);
        }


        public async Task<int> GetNextNewFleetRetreadIdAsync()
        {
            return await fleetSqlLiteRepository.GetNextNewFleetRetreadIdAsync();
        }

        /// <summary>
        /// Follows the same flow as the new-tire save: local duplicate check, upload when
        /// connected, Id swap for new records, and then the local write.
        /// </summary>
        public async Task<bool> SaveFleetRetreadAsync(FleetRetread fleetRetread)
        {
            bool isSaveSuccess = false;
            if (fleetRetread != null)
            {

                // Every retread is checked for a local duplicate, whatever its Id, and a match
                // throws before any upload.
                var isExist = await fleetSqlLiteRepository.IsFleetRetreadExistOnLocallyAsync(fleetRetread);
                if (isExist)
                {
                    throw new DuplicateRecordException();
                }


                bool isConnectedToNetwork = await platformService.IsConnectedToNetwork();
                if (isConnectedToNetwork)
                {
                    var result = await fleetHttpRepository.UploadFleetRetreadAsync(fleetRetread);
                    // A "DuplicateRecord" error from the server throws DuplicateRecordException,
                    // and any other server error returns false without a local write.
                    if (result?.HasError == true && result.ErrorType.Equals("DuplicateRecord"))
                    {
                        throw new DuplicateRecordException();
                    }
                    else if (result?.HasError == true)
                        return isSaveSuccess;
                    else
                    {
                        // The local references are repointed from the temporary Id to the server
                        // Id before the temporary row is removed.
                        if (fleetRetread.Id < 0)
                        {
                            await fleetSqlLiteRepository.ReplaceNewWithActualFleetRetread(fleetRetread.Id, result.Id);
                            await DeleteFleetRetreadAsync(fleetRetread.Id);
                            fleetRetread.Id = result.Id;
                        }
                    }
                    fleetRetread.LastUpdateBy = result.LastUpdatedBy;
                    fleetRetread.LastUpdateDateTime = result.LastUpdatedDateTime;
                    fleetRetread.CreatedBy = result.CreatedBy;
                    fleetRetread.CreatedDateTime = result.CreatedDateTime;
                    fleetRetread.IsUpdated = false;
                }
                else
                {
                    fleetRetread.IsUpdated = true;
                    fleetRetread.LastUpdateBy = accountService.CurrentUser.UserName;
                    fleetRetread.LastUpdateDateTime = DateTime.Now;
                    fleetRetread.CreatedBy =accountService.CurrentUser.UserName;
                    fleetRetread.CreatedDateTime = DateTime.Now;
                }

                isSaveSuccess = await fleetSqlLiteRepository.SaveFleetRetreadLocallyAsync(fleetRetread);
            }
            return isSaveSuccess;
        }

        public async Task<NewTireProduct> GetNewTireProductByFleetNewTireIdAsync(int fleetNewTireId)
        {
            return await fleetSqlLiteRepository.GetNewTireProductByFleetNewTireIdAsync(fleetNewTireId);
        }

        private async Task<FleetNewTire> GetFleetNewTireByNewTireProductIdAsync(int newTireProductId, int fleetId)
        {
            return await fleetSqlLiteRepository.GetFleetNewTireByNewTireProductIdAsync(newTireProductId, fleetId);
        }

        public async Task<RetreadProduct> GetRetreadProductByFleetRetreadIdAsync(int fleetRetreadId)
        {
            return await fleetSqlLiteRepository.GetRetreadProductByFleetRetreadIdAsync(fleetRetreadId);
        }

        public async Task<Fleet> GetFleetByDepotAsync(int? depotId)
        {
            return await fleetSqlLiteRepository.GetFleetByDepotAsync(depotId);
        }

        public async Task<Country> GetCountryByDepotAsync(int? depotId)
        {
            return await fleetSqlLiteRepository.GetCountryByDepotAsync(depotId);
        }

        /// <summary>
        /// Unlike the other saves, this one writes the fleet locally even when the upload path
        /// throws, so a failed sync still keeps the edit, flagged for a later upload.
        /// </summary>
        public async Task<bool> SaveFleetAsync(Fleet fleet)
        {
            bool success = false;
            if (fleet != null)
            {
                // The try block covers the connectivity check, the upload and the local write. Any
                // exception other than UnauthorizedAccessException ends in the fallback save
                // below.
                try
                {

                    if ((await platformService.IsConnectedToNetwork()))
                    {
                        var result = await fleetHttpRepository.UploadFleetAsync(fleet);
                        if (result != null && result.HasError)
                        {
                            return false;
                        }

                        else
                        {
                            // For a new fleet, the temporary row is deleted and the Id replaced
                            // without rewriting references first, unlike the tire, retread and
                            // depot saves.
                            if (fleet.Id < 0)
                            {
                                await fleetSqlLiteRepository.DeleteFleetAsync(fleet.Id);
                                fleet.Id = result.Id;
                            }
                            // A fleet the server has accepted is flagged HasDownloadedData,
                            // alongside the server's audit fields.
                            fleet.HasDownloadedData = true;
                            fleet.LastUpdateBy = result.LastUpdatedBy;
                            fleet.LastUpdateDateTime = result.LastUpdatedDateTime;
                            fleet.CreatedBy = result.CreatedBy;
                            fleet.CreatedDateTime = result.CreatedDateTime;
                            fleet.IsUpdated = false;
                        }

                    }
                    else
                    {
                        // Offline, only IsUpdated is set; the audit fields keep whatever values
                        // the caller supplied.
                        fleet.IsUpdated = true;
                    }
                    success = await fleetSqlLiteRepository.SaveFleetLocallyAsync(fleet);
                }
                catch (UnauthorizedAccessException s)
                {
                    // An authorization failure is passed on to the caller instead of being turned
                    // into a local save.
                    throw s;
                }
                catch (Exception)
                {
                    // Fallback for any other failure: the fleet is flagged for a later upload and
                    // saved locally. An exception from this second save is not caught here.
                    fleet.IsUpdated = true;
                    success = await fleetSqlLiteRepository.SaveFleetLocallyAsync(fleet);
                }


            }
            return success;
        }

        /// <summary>
        /// Writes the fleet straight to SQLite, with no upload and no change to IsUpdated or the
        /// audit fields.
        /// </summary>
        public async Task<bool> SaveFleetLocallyAsync(Fleet fleet)
        {
            return await fleetSqlLiteRepository.SaveFleetLocallyAsync(fleet);
        }


        /// <summary>
        /// Reads the stored fleet by Id and sends it through the overwrite endpoint. False is
        /// returned when no stored fleet has that Id, when there is no connection, or when the
        /// server reports an error. In each of those cases the local record is left as it was.
        /// </summary>
        public async Task<bool> OverwriteOnlineFleetAsync(int fleetId)
        {
            bool success = false;
            var fleet = await fleetSqlLiteRepository.GetFleetByIdAsync(fleetId);
            if (fleet != null && (await platformService.IsConnectedToNetwork()))
            {
                var result = await fleetHttpRepository.UploadOverwriteOnlineFleetAsync(fleet);
                if (result != null && result.HasError)
                {
                    return false;
                }

                // A fleet still under a negative Id has its temporary row removed and takes the
                // server Id before it is stored again.
                if (fleet.Id < 0)
                {
                    await fleetSqlLiteRepository.DeleteFleetAsync(fleet.Id);
                    fleet.Id = result.Id;
                }
                fleet.LastUpdateBy = result.LastUpdatedBy;
                fleet.LastUpdateDateTime = result.LastUpdatedDateTime;
                fleet.CreatedBy = result.CreatedBy;
                fleet.CreatedDateTime = result.CreatedDateTime;
                fleet.IsUpdated = false;
                success = await fleetSqlLiteRepository.SaveFleetLocallyAsync(fleet);

            }
            return success;
        }



        public async Task<string> GetFleetNewTireProductNameAsync(int fleetNewTireId)
        {
            return await fleetSqlLiteRepository.GetFleetNewTireProductNameAsync(fleetNewTireId);
        }

        public async Task<string> GetRetreadBrandByIdAsync(int brandId)
        {
            return await fleetSqlLiteRepository.GetRetreadBrandByIdAsync(brandId);
        }


        /// <summary>
        /// Goes straight to the HTTP repository with no connectivity check here.
        /// </summary>
        public async Task<bool> SendTireMaintainanceIssueEmailAsync(TireMaintenanceEmail_Param param)
        {
            return await fleetHttpRepository.SendTireMaintainanceIssueEmailAsync(param);
        }

        /// <summary>
        /// On a successful upload the product is not written locally. Only a temporary negative-Id
        /// row is removed, the object takes the server Id, and true is returned. Offline, the
        /// product is written locally without setting IsUpdated here, and the return value is that
        /// write's result.
        /// </summary>
        public async Task<bool> SaveRetreadProductAsync(RetreadProduct retreadProduct)
        {
            bool isSaveSuccess = false;
            if (retreadProduct != null)
            {
                if (await platformService.IsConnectedToNetwork())
                {
                    Result result = await fleetHttpRepository.UploadRetreadProductAsync(retreadProduct);
                    // A server error leaves the return value false and stores nothing locally.
                    if (result != null && result.HasError)
                    {
                        isSaveSuccess = false;
                    }
                    else
                    {
                        if (retreadProduct.Id < 0)
                        {
                            await fleetSqlLiteRepository.DeleteRetreadProductLocallyAsync(retreadProduct.Id);
                            retreadProduct.Id = result.Id;
                        }
                        isSaveSuccess = true;
                    }
                }
                else
                {
                    isSaveSuccess = await fleetSqlLiteRepository.SaveRetreadProductLocallyAsync(retreadProduct);
                }
            }
            return isSaveSuccess;
        }

        public async Task<bool> SaveNewTireProductPendingAsync(NewTireProductpending newTireProductPending)
        {
            bool isSaveSuccess = false;
            if (newTireProductPending != null)
            {
                // Online and offline both end in the local write below. Only IsUpdated and, for
                // new records, the Id differ between the two paths.
                if (await platformService.IsConnectedToNetwork())
                {
                    var result = await fleetHttpRepository.UploadNewTireProductPendingAsync(newTireProductPending);
                    if (result != null && result.HasError)
                    {
                        isSaveSuccess = false;
                    }
                    else
                    {
                        // References to the temporary Id are rewritten to the server Id before the
                        // temporary row is deleted.
                        if (newTireProductPending.Id < 0)
                        {
                            await fleetSqlLiteRepository.ReplaceNewWithActualNewTireProductPeindingAsync(newTireProductPending.Id, result.Id);
                            await fleetSqlLiteRepository.DeleteNewTireProductPedningLocallyAsync(newTireProductPending.Id);
                            newTireProductPending.Id = result.Id;
                        }

                        isSaveSuccess = true;
                    }
                    // IsUpdated stays set when the upload reported an error, so a failed
                    // upload is queued for a later sync.
                    newTireProductPending.IsUpdated = !isSaveSuccess;
                }
                else
                {
                    newTireProductPending.IsUpdated = true;
                }
                // The return value is replaced by the local write's result. As a result, a failed
                // upload still returns true when the local write succeeds, and the record is then
                // stored with IsUpdated set.
                isSaveSuccess = await fleetSqlLiteRepository.SaveNewTireProductPendingLocallyAsync(newTireProductPending);
            }
            return isSaveSuccess;
        }
        private async Task<bool> SaveNewTireProductPendingLocallyAsync(NewTireProductpending newTireProductPending)
        {

            return await fleetSqlLiteRepository.SaveNewTireProductPendingLocallyAsync(newTireProductPending);

        }
        /// <summary>
        /// Same flow as SaveNewTireProductPendingAsync, including keeping IsUpdated set after a failed
        /// upload.
        /// </summary>
        public async Task<bool> SaveRetreadProductPendingAsync(RetreadProductPending retreadProductPending)
        {
            bool isSaveSuccess = false;
            if (retreadProductPending != null)
            {
                if (await platformService.IsConnectedToNetwork())
                {
                    var result = await fleetHttpRepository.UploadRetreadProductPendingAsync(retreadProductPending);
                    if (result != null && result.HasError)
                    {
                        isSaveSuccess = false;
                    }
                    else
                    {
                        if (retreadProductPending.Id < 0)
                        {
                            await fleetSqlLiteRepository.ReplaceNewWithActualRetreadProductPendingAsync(retreadProductPending.Id, result.Id);
                            await fleetSqlLiteRepository.DeleteRetreadProductPendingLocallyAsync(retreadProductPending.Id);
                            retreadProductPending.Id = result.Id;
                        }
                        isSaveSuccess = true;
                    }
                    retreadProductPending.IsUpdated = !isSaveSuccess;

                }
                else
                {
                    retreadProductPending.IsUpdated = true;
                }
                // As in the new-tire version, the upload outcome is dropped and the local write's
                // result is returned.
                isSaveSuccess = await SaveRetreadProductPendingLocallyAsync(retreadProductPending);
            }
            return isSaveSuccess;
        }

        private async Task<bool> SaveRetreadProductPendingLocallyAsync(RetreadProductPending retreadProductPending)
        {
            return await fleetSqlLiteRepository.SaveRetreadProductPendingLocallyAsync(retreadProductPending);

        }


        /// <summary>
        /// Refreshes the visit's string date fields from its DateTime values, uploads the visit
        /// when connected, and always finishes with a local write whose result is returned.
        /// </summary>
        public async Task<bool> SaveFleetVisitAsync(FleetVisit fleetVisit)
        {

            if (fleetVisit != null)
            {
                fleetVisit.LastUpdateString = UtcDateForIncrementalSync.ToDateString(fleetVisit.LastUpdateDateTime);
                // With no deadline, DeadlineDateTimeString is left unchanged rather than cleared.
                if (fleetVisit.Deadline != null)
                {
                    fleetVisit.DeadlineDateTimeString = fleetVisit.Deadline != null ? UtcDateForIncrementalSync.ToDateString((DateTime)fleetVisit.Deadline) : null;
                }
                fleetVisit.VisitDateTimeString = UtcDateForIncrementalSync.ToDateString(fleetVisit.VisitDateTime);

            }

            if (await platformService.IsConnectedToNetwork())
            {
                fleetVisit.LastUpdateString = UtcDateForIncrementalSync.ToDateString(fleetVisit.LastUpdateDateTime);

                var result = await fleetHttpRepository.UploadFleetVisitAsync(fleetVisit);
                // A server error counts as a failure only when the result also carries at least
                // one error entry. A result with HasError set but an empty error list takes the
                // success path below.
                if (result != null && result.HasError && result.Errors.Errors.Count > 0)
                {
                    return false;
                }
                else
                {
                    // A new visit's temporary row is deleted and the visit takes the server Id,
                    // with no reference rewrite first.
                    if (fleetVisit.Id < 0)
                    {
                        await fleetSqlLiteRepository.DeleteFleetVisitLocallyAsync(fleetVisit.Id);
                        fleetVisit.Id = result.Id;
                    }
                    fleetVisit.LastUpdateBy = result.LastUpdatedBy;
                    fleetVisit.LastUpdateDateTime = result.LastUpdatedDateTime;
                    fleetVisit.CreatedBy = result.CreatedBy;
                    fleetVisit.CreatedDateTime = result.CreatedDateTime;
                    // LastUpdateString is rebuilt from the server's time, so the stored string
                    // matches the server's value rather than the local one set above.
                    fleetVisit.LastUpdateString = UtcDateForIncrementalSync.ToDateString(result.LastUpdatedDateTime);
                    fleetVisit.IsUpdated = false;

                }


            }
            else
            {
                // Offline, the visit is only flagged IsUpdated; the string date fields set at the
                // top are still stored.
                fleetVisit.IsUpdated = true;
            }
            return await SaveFleetVisitLocallyAsync(fleetVisit);
        }

        public async Task<FleetVisit> GetFleetVisitByIdAsync(int fleetVisitId)
        {
            return await fleetSqlLiteRepository.GetFleetVisitByIdAsync(fleetVisitId);
        }

        public async Task<List<FleetVisit>> GetFleetVisitsByIdAsync(int fleetId)
        {
            return await fleetSqlLiteRepository.GetFleetVisitsByIdAsync(fleetId);
        }

        public async Task<List<UserProfileUserNotify>> GetUserProfileUserNotifyByUserId()
        {
            return await fleetSqlLiteRepository.GetUserProfileUserNotifyByUserId();
        }

        /// <summary>
        /// Reads the stored visit by Id and pushes it through the overwrite endpoint. It returns
        /// false when no stored visit has that Id, when there is no connection, or when the server
        /// reports an error, and in those cases it leaves the local copy untouched.
        /// </summary>
        public async Task<bool> OverwriteOnlineFleetVisitAsync(int fleetVisitId)
        {
            bool success = false;
            var fleetVisit = await fleetSqlLiteRepository.GetFleetVisitByIdAsync(fleetVisitId);
            if (fleetVisit != null && (await platformService.IsConnectedToNetwork()))
            {
                var result = await fleetHttpRepository.UploadOverwriteOnlineFleetVisitAsync(fleetVisit);
                if (result != null && result.HasError)
                {
                    return false;
                }
                // A visit still under a negative Id has its temporary row removed and takes the
                // server Id before being saved again.
                if (fleetVisit.Id < 0)
                {
                    await DeleteFleetVisitAsync(fleetVisit.Id);
                    fleetVisit.Id = result.Id;
                }
                fleetVisit.LastUpdateBy = result.LastUpdatedBy;
                fleetVisit.LastUpdateDateTime = result.LastUpdatedDateTime;
                fleetVisit.CreatedBy = result.CreatedBy;
                fleetVisit.CreatedDateTime = result.CreatedDateTime;
                fleetVisit.IsUpdated = false;
                success = await SaveFleetVisitLocallyAsync(fleetVisit);
            }
            return success;
        }

        private async Task<bool> SaveFleetVisitLocallyAsync(FleetVisit fleetVisit)
        {

            return await fleetSqlLiteRepository.SaveFleetVisitLocallyAsync(fleetVisit);

        }


        public async Task<Currency> GetCurrencyByFleetIdAsync(int fleetId)
        {

            return await fleetSqlLiteRepository.GetCurrencyByFleetIdAsync(fleetId);

        }

        public async Task<Vehicle> GetVehicleByIdAsync(int vehicleId)
        {

            return await fleetSqlLiteRepository.GetVehicleByIdAsync(vehicleId);

        }

        public async Task<FleetVehicleType> GetVehicleTypeByFleetVehicleIdAsync(int? fleetVehiceId)
        {

            return await fleetSqlLiteRepository.GetVehicleTypeByFleetVehicleIdAsync(fleetVehiceId);

        }

        /// <summary>
        /// Queries the server directly by fleet and vehicle number, with no connectivity check and
        /// no local caching here.
        /// </summary>
        public async Task<FleetVehicleType> GetFleetVehicleTypeOnlineAsync(int fleetId, string vehicleNumber)
        {
            return await fleetHttpRepository.GetFleetVehicleTypeOnlineAsync(fleetId, vehicleNumber);
        }
        public async Task<FleetVehicleType> GetFleetVehicleTypeLocalAsync(int vehicleId)
        {
            return await fleetSqlLiteRepository.GetFleetVehicleTypeLocalAsync(vehicleId); 
        }

        /// <summary>
        /// Finds the photo file on the device and streams it to the server under the fleet's Id.
        /// Failures in opening or sending the file are reported to analytics rather than thrown.
        /// </summary>
        public async Task UploadFleetPhoto(int fleetId, string path)
        {
            IFile file;
            // The file name is the last "/"-separated part of the path, with empty parts dropped.
            // For example, "a/b/photo.jpg" gives "photo.jpg", "a/b/" gives "b", and a path with no
            // "/" gives the whole path. An empty path yields no parts, and indexing then throws
            // IndexOutOfRangeException.
            var split = path.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            string fileName = split[split.Length - 1];

            // On Android the file is opened from the given path. Other platforms look up the same
            // file name in a "Temp" folder beneath the folder at DatabaseFilePath, creating that
            // folder if it is missing.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                file = await FileSystem.Current.GetFileFromPathAsync(path);
            }
            else
            {
                IFolder folder;

                var databaseFolder = await FileSystem.Current.GetFolderFromPathAsync(Infrastructure.SqlLite.DataBaseHelperClass.GetInstance().DatabaseFilePath);

                folder = await databaseFolder.CreateFolderAsync("Temp", CreationCollisionOption.OpenIfExists);

                file = await FileSystem.Current.GetFileFromPathAsync(folder.Path + "/" + fileName);
            }



            // A null file skips the upload without any error being reported.
            if (file != null)
            {
                // Exceptions from opening the stream or uploading are tracked and swallowed, so
                // the caller cannot tell from this method whether the photo was sent.
                try
                {
                    var stream = await file.OpenAsync(PCLStorage.FileAccess.Read);

                    await fleetHttpRepository.UploadFleetPhoto(stream, fleetId, fileName);
                }
                catch (Exception e)
                {
                    analyticsService.TrackError(e);
                }
            }
        }


    }
}
