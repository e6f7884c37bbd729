/*
 * Declares the fleet data contract, and extends ISyncRequiredService and ISyncableService.
 * Download members mostly return a bare Task, while a few return an int. Get members return
 * fleets, depots, vehicle types, tires, retreads, contacts, visits, policies and related records.
 * Save, Upload, Overwrite and Replace members mostly report their outcome as a bool. Many members
 * come in a per-fleet form and an all, by-company or by-favourite form, such as
 * DownloadDepotsAsync(fleetId) beside DownloadAllDepotsAsync(). The interface itself imposes no
 * call order between downloads and reads.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using static Belvabex.ToolboxTouch.Domain.Model.SaveError;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IFleetService : ISyncRequiredService, ISyncableService
    {
        /// <summary>
        /// The caller creates the SemaphoreSlim and sets its limit, so the caller, not the
        /// implementation, chooses how many waiters it admits at once.
        /// </summary>
        Task DownloadAll(SemaphoreSlim throttler);

        /// <summary>
        /// A plain EventHandler with no payload, so handlers learn only that the event fired, not
        /// which record it concerns.
        /// </summary>
        event EventHandler onDuplicateRecordUpdated;

        /// <summary>
        /// The returned type offers no add or remove, so callers cannot change the set through this
        /// value.
        /// </summary>
        Task<IReadOnlyCollection<Fleet>> GetFleetsAsync();

        Task<bool> DeleteFleetContactPhotoAsync(int fleetContactId);

        /// <summary>
        /// The id is nullable, so null is a legal argument; the signature does not say what list
        /// comes back for it.
        /// </summary>
        Task<List<FleetVehicleTypeAxleView>> GetFleetVehicleTypeAxlesAsync(int? fleetVehicleTypeId);

        Task<List<FleetVehicleDefaultStandard>> GetFleetVehicleDefaultStandardsAsync(int fleetVehicleDefaultId);

        Task<FleetVehicleDefault> GetFleetVehicleDefaultAsync(int fleetVehicleDefaultId);

        Task<string> GetFleetContactPhotoAysnc(int fleetContactId);

        /// <summary>
        /// This overload adds a path string to the contact id; both forms return a string.
        /// </summary>
        Task<string> GetFleetContactPhotoAysnc(int fleetContactId, string PhotoPath);

        /// <summary>
        /// Takes a nullable depot id and returns a string.
        /// </summary>
        Task<string> GetFleetContactDepotName(int? fleetContactDepotId);

        /// <summary>
        /// The nullable fleet id lets callers pass null here as well.
        /// </summary>
        Task<IReadOnlyCollection<Depot>> GetDepotsAsync(int? fleetId);

        Task<Fleet> GetFleetByIdAsync(int fleetId);

        Task<Depot> GetDepotAsync(int? depotId);

        /// <summary>
        /// Returns an int, as do DownloadAllFleetVisitsAsync and
        /// DownloadFleetsByTestInstructionIdAsync, unlike most Download members, which return a
        /// bare Task.
        /// </summary>
        Task<int> DownloadAllFleetsAsync();

        Task DownloadDepotsAsync(int fleetId);

        Task DownloadAllDepotsAsync();

        Task DownloadDepotPermissionsByUserFavoriteAsync();

        Task DownloadDepotPermissionsAsync(int fleetId);

        Task DownloadFleetVehicleTypesAsync(int fleetId);

        Task DownloadAllFleetVehicleTypesAsync();
       
        Task DownloadAllFleetVehicleTypesByCompanyAsync();

        Task DownloadFleetNewTiresAsync(int fleetId);

        Task DownloadAllFleetNewTiresAsync();

        Task DownloadFleetRetreadsAsync(int fleetId);

        Task DownloadAllFleetRetreadsAsync();

        Task DownloadFleetContactsAsync(int fleetId);

        Task DownloadAllFleetContactsAsync();

        Task DownloadFleetTargetRevenuesAsync(int fleetId);

        Task DownloadFleetVisitsAsync(int fleetId);

        Task<int> DownloadAllFleetVisitsAsync();

        /// <summary>
        /// Each Replace member takes one int id and reports its outcome as a bool.
        /// </summary>
        Task<bool> ReplaceLocalFleetVisitAsync(int fleetId);

        Task<Fleet> DownloadFleetAsync(int fleetId);

        Task<bool> ReplaceLocalFleetAsync(int fleetId);

        Task<bool> ReplaceLocalFleetNewTire(int fleetNewTireId);

        Task<bool> ReplaceLocalFleetRetread(int fleetRetreatId);

        Task DownloadGlobalValuesAsync();

        Task<bool> UploadFleetContactAsync(FleetContact fleetContact);

        /// <summary>
        /// GetAllFleetVehicleTypesAsync(int) and GetFleetVehicleTypesAsync(int) have the same
        /// signature, so their difference cannot be told from here; a second overload of the first
        /// also takes a VehicleLayout list.
        /// </summary>
        Task<List<FleetVehicleType>> GetAllFleetVehicleTypesAsync(int fleetId);

        Task<List<FleetVehicleType>> GetFleetVehicleTypesAsync(int fleetId);

        Task<List<FleetVehicleType>> GetAllFleetVehicleTypesAsync(int fleetId, List<VehicleLayout> vehicleLayouts);

        Task<FleetVehicleType> GetFleetVehicleTypeAsync(int? fleetVehicleTypeId);

        Task<bool> SaveFleetVehicleAsync(FleetVehicleType fleetVehicle);

        Task<List<FleetNewTire>> GetFleetNewTiresWithoutUnknownCasingAsync(int fleetId);

        Task<List<FleetContact>> GetFleetContactsAsync(int fleetId);

        Task<FleetContact> GetFleetContactByIdAsync(int fleetContactId);

        Task<List<FleetRetread>> GetFleetRetreadsAsync(int fleetId);

        /// <summary>
        /// Both GetNextRetread methods return a bare int id and take no arguments, so the
        /// implementation alone decides the sequence.
        /// </summary>
        Task<int> GetNextRetreadProductIdAsync();

        Task<int> GetNextRetreadProductPendingIdAsync();

        Task<int> GetFleetIdByDepotIdAsync(int? depotId);

        Task<bool> SaveFleetNewTireAsync(FleetNewTire fleetNewTire);

        Task<bool> SaveFleetDepotAsync(Depot Depot);

        Task<FleetRetread> GetFleetRetreadByIdAsync(int fleetRetreadId);

        Task<FleetNewTire> GetFleetNewTireByIdAsync(int fleetNewTireId);

        Task<Depot> GetFleetDepotsByIdAsync(int fleetDepotId);

        Task<bool> SaveFleetRetreadAsync(FleetRetread newRetread);

        Task<NewTireProduct> GetNewTireProductByFleetNewTireIdAsync(int fleetNewTireId);

        Task<RetreadProduct> GetRetreadProductByFleetRetreadIdAsync(int fleetRetreadId);

        /// <summary>
        /// GetFleetByDepotAsync and GetCountryByDepotAsync both take a nullable depot id.
        /// </summary>
        Task<Fleet> GetFleetByDepotAsync(int? depotId);

        Task<Country> GetCountryByDepotAsync(int? depotId);

        /// <summary>
        /// SaveFleetAsync and SaveFleetLocallyAsync share a signature; only the name sets them
        /// apart for callers.
        /// </summary>
        Task<bool> SaveFleetAsync(Fleet fleet);

        Task<bool> SaveFleetLocallyAsync(Fleet fleet);

        /// <summary>
        /// Takes only an id, so the fleet data to send must come from the implementation, not the
        /// caller.
        /// </summary>
        Task<bool> OverwriteOnlineFleetAsync(int fleetId);

        Task<string> GetFleetNewTireProductNameAsync(int fleetNewTireId);

        Task<string> GetRetreadBrandByIdAsync(int brandId);

        Task<bool> SendTireMaintainanceIssueEmailAsync(TireMaintenanceEmail_Param param);

        Task<bool> SaveRetreadProductAsync(RetreadProduct retreadProduct);

        Task<bool> SaveNewTireProductPendingAsync(NewTireProductpending newTireProductPending);

        Task<bool> SaveRetreadProductPendingAsync(RetreadProductPending retreadProductPending);

        Task<bool> SaveFleetVisitAsync(FleetVisit fleetVisit);

        Task<FleetVisit> GetFleetVisitByIdAsync(int fleetVisitId);

        Task<List<FleetVisit>> GetFleetVisitsByIdAsync(int fleetId);

        Task<bool> OverwriteOnlineFleetVisitAsync(int fleetVisitId);

        /// <summary>
        /// GetCurrencyByFleetIdAsync and GetCurrencyByFleet have the same signature and return
        /// type.
        /// </summary>
        Task<Currency> GetCurrencyByFleetIdAsync(int fleetId);

        Task<Vehicle> GetVehicleByIdAsync(int vehicleId);

        Task<FleetVehicleType> GetVehicleTypeByFleetVehicleIdAsync(int? fleetVehiceId);

        /// <summary>
        /// The online lookup keys on a fleet id and a vehicle number string, while the local one
        /// keys on a vehicle id.
        /// </summary>
        Task<FleetVehicleType> GetFleetVehicleTypeOnlineAsync(int fleetId, string vehicleNumber);

        Task<FleetVehicleType> GetFleetVehicleTypeLocalAsync(int vehicleId);

        Task UploadFleetPhoto(int fleetId, string path);

        Task UploadNewTireProductPendingPhoto(string fileName, int NewTireProductPendingId);

        Task UploadRetreadProductPendingPhoto(string fileName, int RetreadProductPendingId);

        /// <summary>
        /// Photos are addressed by a table name string and a row id, and DeletePhotoAsync also
        /// needs the image path.
        /// </summary>
        Task<List<LocalPhoto>> GetPhotos(string tableName, int rowId);

        Task<bool> ReplaceLocalFleetSavingProjectorAsync(int fleetId);

        Task DeleteFleetPhotoAsync(string tableName, int rowId, string imagePath);

        /// <summary>
        /// Returns a string rather than a bare Task, unlike most Download members.
        /// </summary>
        Task<string> DownloadFleetPhotosAsync(int fleetId);

        /// <summary>
        /// Both My methods filter by a username string that the caller passes in, not by
        /// CurrentUser.
        /// </summary>
        Task<IReadOnlyCollection<Fleet>> GetMyFleetsAsync(string currUsername);

        Task<List<FleetVisit>> GetMyFleetVisitsAsync(string currUsername);

        Task<bool> UpdateRefreshData(DataRefreshLog refresh);

        Task<Currency> GetCurrencyByFleet(int fleetId);

        Task DownloadUserProfileUserNotifyByUserId();

        Task<List<UserProfileUserNotify>> GetUserProfileUserNotifyByUserId();

        Task<List<FleetNewTire>> GetFleetNewTireFromCompanyItem(string CompanyCode, string ItemCode, int fleetId);

        Task<List<ViewVehicleTypeNewVehicleLayoutMapping>> GetVehicleTypeNewVehicleLayoutMapping();

        Task DownloadAllFleetVehicleLayoutsAsync();
        Task DownloadAllFleetVehicleLayoutsByCompanyAsync();

        Task DownloadFleetVehicleLayoutsAsync(int fleetId);

        Task<List<FleetVehicleLayout>> GetFleetVehicleLayoutsAsync(int fleetId);

        Task<FleetVehicleLayout> GetFleetVehicleLayoutByVehicleLayout(int fleetId, int vehicleLayoutId);

        /// <summary>
        /// Takes an UpSyncModel and returns no result.
        /// </summary>
        Task SetUpdatedFleetsandFleetData(UpSyncModel upSyncModel);

        Task<List<CompositeModel>> BuildItemList();

        Task<List<CompositeModel>> BuildFavouriteItemList();

        Task<FleetNewTire> GetUnknownFleetNewTireId(int fleetId);
        /// <summary>
        /// Takes FleetProfileSyncResponseModel, while ProcessUpSyncFailed takes
        /// FleetProfileSyncModel, so the success and failure paths receive different model types.
        /// </summary>
        Task DoProcessUpSyncResponse(FleetProfileSyncResponseModel fleetProfileSyncModel);

        Task DownloadAllAbridgedFleetsAsync();

        Task<List<FleetAbridgedModel>> GetAllAbridgedFleetsAsync();

        Task<FleetAbridgedModel> GetAbridgedFleetByIdAsync(int fleetid);

        Task UpdateIncrementalSyncRecords();

        Task<IEnumerable<FleetVehicleDefault>> GetAllPoliciesByFleet(int fleetId);

        /// <summary>
        /// Each GetNextNew method returns an int id with no arguments, for fleet retreads, pending
        /// new-tire products, fleet new tires, depots, vehicle types and visits.
        /// </summary>
        Task<int> GetNextNewFleetRetreadIdAsync();

        Task<int> GetNextNewTireProductPendingIdAsync();

        Task<int> GetNextNewFleetNewTireIdAsync();

        Task<int> GetNextNewFleetDepotIdAsync();

        Task<int> GetNextNewFleetVehicleTypeIdAsync();

        Task<int> GetNextNewFleetVisitIdAsync();

        /// <summary>
        /// Returns a SaveStatus, imported through the static SaveError using, paired with a
        /// FleetVehicleType. Callers can check the status and use the returned object rather than
        /// the one they passed in.
        /// </summary>
        Task<(SaveStatus saveStatus, FleetVehicleType fleetVehicle)> AddOrUpdateFleetVehicleType(FleetVehicleType fleetVehicle);

        /// <summary>
        /// The pressure and tread-depth unit methods resolve units from a fleet id only.
        /// </summary>
        Task<PressureUnit> GetCountryPressureUnitByFleetIdAsync(int fleetId);

        Task<TreadDepthUnit> GetCountryTreadDepthUnitByFleetIdAsync(int fleetId);

        Task<IEnumerable<FleetVehicleSizeGroupRef>> GetFleetVehicleSizeGroupRefFor(int fleetVehicleLayoutId);

        /// <summary>
        /// Reports only whether a match exists, not which policy matched.
        /// </summary>
        Task<bool> CheckForExistingPolicyWithMatchingName(int fleetId, string policyName);

        /// <summary>
        /// Returns every matching id as a list, so it may hold none, one or several.
        /// </summary>
        Task<List<int>> GetPolicyIdsWithMatchingDetails(FleetVehicleDefault fleetVehicleDefault);

        Task<FleetVehicleDefault> GetFullPolicyByFleetVehicleDefaultId(int fleetVehicleDefaultId);

        Task<List<Fleet>> GetFleetsByTestInstructionId(int testInstructionId);

        Task<int> DownloadFleetsByTestInstructionIdAsync(int testInstructionId);

        Task DownloadAllFleetVehicleLayoutsByTestInstructionIdAsync(int testInstructionId);

        Task DownloadFleetDepotsByTestInstructionIdAsync(int testInstructionId);

        Task DownloadVehicleTypeNewVehicleLayoutMapping();

        Task DownloadVehicleTypeNewVehicleLayoutMappingWithGroup();

        /// <summary>
        /// Uses the same status-and-object tuple shape as AddOrUpdateFleetVehicleType, with the
        /// fleet id passed apart from the policy.
        /// </summary>
        Task<(SaveStatus saveStatus, FleetVehicleDefault policy)> AddFleetVehicleDefault(FleetVehicleDefault policy, int fleetId);

        Task DownloadFleetAccountManagersByUserFavouriteAsync();

        Task DownloadFleetAccountManagersAsync(int fleetId);

        /// <summary>
        /// Mixes key types: the fleet is an int and the user is a Guid.
        /// </summary>
        Task<bool> IsAccountManager(int fleetId, Guid userId);

        Task DownloadFleetTrackedTireStatusesByFleetIdAsync(int fleetId);

        Task<List<TrackedTireStatus>> GetTrackedTireStatusesByFleetIdAsync(int fleetId);

        /// <summary>
        /// Returns a type from the PerformanceTracking.Model namespace, keyed by an untracked
        /// inspection detail id.
        /// </summary>
        Task<PerformanceTrackingInspection> GetPerformanceTrackingInspectionByUntrackedInspectionDetailId(int untrackedInspectionDetailId);

        /// <summary>
        /// Although named Get, it returns a bare Task, so nothing comes back to the caller; the
        /// same holds for the UserFavourite variant.
        /// </summary>
        Task GetUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspectionsByFleetId(int fleetId);

        Task DownloadPerformanceTrackingInspectionsByUserFavourite();

        Task DownloadPerformanceTrackingInspectionsByFleet(int fleetId);

        Task GetUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspectionsByUserFavourite();

        Task DownloadPerformanceTrackingTiresByCompany();

        Task DownloadPerformanceTrackingTiresByFleet(int fleetId);
        
        Task DownloadPerformanceTrackingOdometerReadingsByCompany();

        Task DownloadPerformanceTrackingOdometerReadingsByFleet(int fleetId);

        Task DownloadAllVehicleStructuresAsync();

        Task DownloadAllFleetVehicleDefaultsAsync();

        Task DownloadAllFleetVehicleDefaultStandardsAsync();

        Task DownloadFleetDepotSolutionsByUserFavourite();

        Task DownloadTirematicsSensorsByUserFavourite();

        Task DownloadAllTirematicsSensorPositionMappingAsync();

        Task DownloadAllInspectionInfoAsync();

        Task DownloadAllOdometerReadingByUserFavouriteAsync();

        Task ProcessUpSyncFailed(FleetProfileSyncModel fleetProfileSyncModel);

        Task DownloadPerformanceTrackingHistoryByFleet(int fleetId);

        Task DownloadPerformanceTrackingHistoryByUserFavorite();

        /// <summary>
        /// The radius is an int, so no fractional value can be passed; results come back as
        /// CompositeModel items.
        /// </summary>
        Task<List<CompositeModel>> GetNearbyDepots(Coordinate currentLocation, int searchRadiusInMiles);

        Task DownloadFleetPermissionSettingsByUserFavouriteAsync();

        Task DownloadFleetPermissionSettingsbyFleetIdAsync(int fleetId);

        /// <summary>
        /// Looks up one setting by a fleet id and a string feature key.
        /// </summary>
        Task<FleetPermissionSetting> GetFleetPermissionSettingAsync(int fleetId, string featureKey);
    }
}
