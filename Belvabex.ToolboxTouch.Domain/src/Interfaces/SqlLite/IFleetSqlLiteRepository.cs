/*
 * Declares the asynchronous operations a store of fleet data must offer. These are reads of
 * fleets, depots, vehicle types, layouts, tires, retreads, visits, contacts, photos, policies and
 * performance-tracking records; saves of single records and of whole lists; deletes by id; and
 * calls that put one id in place of another. Every member returns a Task, so each call is awaited
 * by its caller. The interface holds no state and fixes no order of calls, which leaves ordering
 * to implementations and callers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    /// <summary>
    /// Any implementation must supply every member below, including both overloads of
    /// SaveDepotPermissionsAsync and both overloads of SaveVehicleTypeNewVehicleLayoutMapping.
    /// </summary>
    public interface IFleetSqlLiteRepository
    {
        /// <summary>
        /// The result is typed as IReadOnlyCollection, so code holding only this reference gets a
        /// Count and enumeration but no Add or Remove.
        /// </summary>
        Task<IReadOnlyCollection<Fleet>> GetFleetsAsync();
        /// <summary>
        /// Takes a whole FleetVehicleType rather than an id and hands back a FleetVehicleType
        /// rather than a bool, so the caller gets an object to inspect, not a yes-or-no answer.
        /// </summary>
        Task<FleetVehicleType> CheckDuplicateFleetVehicle(FleetVehicleType fleetVehicle);
        Task<List<FleetTargetRevenue>> GetFleetTargetRevenuesAsync(int fleetId);
        Task<Currency> GetCurrencyByFleetIdAsync(int fleetId);
        /// <summary>
        /// The id is int?, so the contract admits null here, as it does for GetDepotsAsync and
        /// GetDepotAsync; what a null id yields is left to the implementation.
        /// </summary>
        Task<List<FleetVehicleTypeAxleView>> GetFleetVehicleTypeAxlesAsync(int? fleetVehicleTypeId);
        Task<List<FleetVehicleDefaultStandard>> GetFleetVehicleDefaultStandardsAsync(int fleetVehicleDefaultId);
        Task<FleetVehicleDefault> GetFleetVehicleDefaultAsync(int fleetVehicleDefaultId);
        Task<IReadOnlyCollection<Depot>> GetDepotsAsync(int? fleetId);
        Task<Fleet> GetFleetByIdAsync(int fleetId);
        Task<Depot> GetDepotAsync(int? depotId);
        /// <summary>
        /// lastDate is a string, not a DateTime, so its format is whatever caller and
        /// implementation agree on; the method also returns an int.
        /// </summary>
        Task<int> SaveAllFleetsAsync(List<Fleet> fleets, string lastDate);
        Task SaveDepotsAsync(List<Depot> depots);
        Task<bool> SaveDepotsLocallyAsync(Depot depot);
        Task SaveAllDepotsAsync(List<Depot> depots);
        /// <summary>
        /// The two overloads differ only by the trailing fleetId, so the number of arguments alone
        /// picks which one runs.
        /// </summary>
        Task SaveDepotPermissionsAsync(List<DepotPermissions> depotPermissions);
        Task SaveDepotPermissionsAsync(List<DepotPermissions> depotPermissions, int fleetId);
        Task SaveFleetVehicleTypesAsync(List<FleetVehicleType> fleetVehicletypes, string lastDate);
        Task<int> DeleteFleetVehicleAsync(int fleetVehicleId);
        /// <summary>
        /// Both ids are plain ints, so a call with the newly inserted id and the actual id swapped
        /// still compiles; the same parameter pair recurs in every ReplaceNewWithActual method
        /// below.
        /// </summary>
        Task ReplaceNewWithActualFleetVehicleTypeIdAsync(int newlyInsertedFleetVehicleTypeId, int actualFleetVehicleTypeId);
        Task SaveAllFleetVehicleTypesAsync(List<FleetVehicleType> fleetVehicleTypes);
        Task SaveFleetNewTiresAsync(List<FleetNewTire> fleetNewTires, int fleetId);
        Task<bool> SaveFleetNewTireLocallyAsync(FleetNewTire fleetNewTire);
        Task ReplaceNewWithActualFleetNewTireAsync(int newlyInsertedFleetNewTireId, int actualFleetNewTireId);
        Task SaveAllFleetNewTiresAsync(List<FleetNewTire> fleetNewTires);
        Task SaveFleetRetreadsAsync(List<FleetRetread> fleetRetreads, int fleetId);
        Task SaveAllFleetRetreadsAsync(List<FleetRetread> fleetRetreads);
        Task SaveFleetContactsAsync(List<FleetContact> fleetContacts, int fleetId);
        Task SaveAllFleetContactsAsync(List<FleetContact> fleetContacts);
        Task<bool> UpdateFleetTargetRevenues(FleetTargetRevenue fleetTargetRevenue);
        Task SaveFleetTargetRevenuesAsync(List<FleetTargetRevenue> fleetTargetRevenues, int fleetId);
        Task SaveFleetVisitsAsync(List<FleetVisit> fleetVisits, int fleetId);
        Task<bool> SaveFleetVisitLocallyAsync(FleetVisit fleetVisit);
        /// <summary>
        /// Same shape as SaveAllFleetsAsync: a list plus a lastDate string, returning an int.
        /// </summary>
        Task<int> SaveAllFleetVisitsAsync(List<FleetVisit> fleetVisits, string lastDate);
        Task<bool> ReplaceLocalFleetVisitAsync(FleetVisit fleetVisit, int fleetId);
        Task<bool> ReplaceLocalFleetVehicleAsync(FleetVehicleType fleetVehicleType, int fleetId);
        Task<int> DeleteFleetVisitLocallyAsync(int fleetVisitId);
        Task<Fleet> SaveFleetAsync(Fleet fleet);
        Task<Fleet> GetFleetAsync(int fleetId);
        Task<bool> ReplaceLocalFleetAsync(Fleet fleet);
        Task<bool> SaveFleetLocallyAsync(Fleet fleet);
        /// <summary>
        /// Both parameters are FleetNewTire, the first named _fleetNewTire, so a swapped call still
        /// compiles and callers must keep the order the implementation expects;
        /// ReplaceLocalFleetRetread below has the same shape.
        /// </summary>
        Task<bool> ReplaceLocalFleetNewTire(FleetNewTire _fleetNewTire, FleetNewTire fleetNewTire);
        Task<bool> ReplaceLocalFleetRetread(FleetRetread _fleetRetread, FleetRetread fleetRetread);
        /// <summary>
        /// Takes a single int named IncompleteFleetListPercentage and no fleet id, so this
        /// signature does not tie the saved value to any fleet.
        /// </summary>
        Task SaveGlobalValuesAsync(int IncompleteFleetListPercentage);
        Task<List<FleetVehicleType>> GetAllFleetVehicleTypesAsync(int fleetId);
        Task<List<FleetVehicleType>> GetFleetVehicleTypesAsync(int fleetId);
        Task<List<FleetVehicleLayout>> GetFleetVehicleLayoutsAsync(int fleetId);
        /// <summary>
        /// Unlike most lookups here, this one takes a languageCode string along with a nullable id.
        /// </summary>
        Task<FleetVehicleType> GetFleetVehicleTypeAsync(int? fleetVehicleTypeId, string languageCode);
        Task<bool> SaveFleetVehicleLocallyAsync(FleetVehicleType fleetVehicle);
        Task<List<FleetNewTire>> GetFleetNewTiresAsync(int fleetId);
        Task<List<FleetContact>> GetFleetContactsAsync(int fleetId);
        Task<FleetContact> GetFleetContactByIdAsync(int fleetContactId);
        Task<int> DeleteFleetNewTireAsync(int fleetNewTireId);
        Task<int> DeleteFleetDepotAsync(int fleetDepotId);
        Task<List<FleetRetread>> GetFleetRetreadsAsync(int fleetId);
        Task<int> DeleteFleetRetreadAsync(int fleetRetreadId);
        Task<int> GetNextRetreadProductIdAsync();
        Task<int> GetNextRetreadProductPendingIdAsync();
        Task<int> GetFleetIdByDepotIdAsync(int? depotId);
        Task<bool> IsFleetNewTireExistOnLocallyAsync(FleetNewTire fleetNewTire);
        Task ReplaceNewWithActualFleetDepotAsync(int newlyInsertedFleetDepotId, int actualFleetDepotId);
        Task<bool> SaveFleetDepotLocallyAsync(Depot Depot);
        Task<FleetRetread> GetFleetRetreadByIdAsync(int fleetRetreadId);
        Task<FleetNewTire> GetFleetNewTireByIdAsync(int fleetNewTireId);
        Task<Depot> GetFleetDepotsByIdAsync(int fleetDepotId);
        Task<bool> IsFleetRetreadExistOnLocallyAsync(FleetRetread fleetRetread);
        Task ReplaceNewWithActualFleetRetread(int newlyInsertedFleetRetreadId, int actualFleetRetreadId);
        Task<bool> SaveFleetRetreadLocallyAsync(FleetRetread fleetRetread);
        Task<NewTireProduct> GetNewTireProductByFleetNewTireIdAsync(int fleetNewTireId);
        Task<RetreadProduct> GetRetreadProductByFleetRetreadIdAsync(int fleetRetreadId);
        Task<Fleet> GetFleetByDepotAsync(int? depotId);
        Task<Country> GetCountryByDepotAsync(int? depotId);
        Task<bool> SaveFleetContactAsync(FleetContact fleetContact);
        Task<int> DeleteFleetAsync(int fleetId);
        Task<string> GetFleetNewTireProductNameAsync(int fleetNewTireId);
        Task<string> GetRetreadBrandByIdAsync(int brandId);
        Task<int> DeleteNewTireProductLocallyAsync(int NewTireProductId);
        Task<int> DeleteRetreadProductLocallyAsync(int RetreadProductId);
        Task<bool> SaveRetreadProductLocallyAsync(RetreadProduct retreadProduct);
        Task ReplaceNewWithActualNewTireProductPeindingAsync(int newlyInsertedNewTireProductId, int actualNewTireProductId);
        Task<int> DeleteNewTireProductPedningLocallyAsync(int NewTireProductPedningId);
        Task<bool> SaveNewTireProductPendingLocallyAsync(NewTireProductpending newTireProductPending);
        Task ReplaceNewWithActualRetreadProductPendingAsync(int newlyInsertedRetreadProductId, int actualRetreadProductId);
        Task<int> DeleteRetreadProductPendingLocallyAsync(int RetreadProductPendingId);
        Task<bool> SaveRetreadProductPendingLocallyAsync(RetreadProductPending retreadProductPending);
        Task<List<FleetVisit>> GetFleetVisitsAsync();
        Task<FleetVisit> GetFleetVisitByIdAsync(int fleetVisitId);
        Task<List<FleetVisit>> GetFleetVisitsByIdAsync(int fleetId);
        Task<Vehicle> GetVehicleByIdAsync(int vehicleId);
        Task<FleetVehicleType> GetVehicleTypeByFleetVehicleIdAsync(int? fleetVehiceId);
        Task<FleetVehicleType> GetFleetVehicleTypeLocalAsync(int vehicleId);
        /// <summary>
        /// Photos are keyed by a table name string plus a row id, so one method serves every table,
        /// and a mistyped table name still compiles.
        /// </summary>
        Task<List<LocalPhoto>> GetPhotos(string tableName, int rowId);
        Task<FleetSavingProjector> GetFleetSavingProjectorByFleetIdAsync(int fleetId);
        Task<int> DeleteFleetSavingProjectorAsync(int fleetId);
        Task<bool> SaveFleetSavingProjectorLocallyAsync(FleetSavingProjector fleetSavingProjector);
        /// <summary>
        /// Deletion uses the same table name and row id pair as GetPhotos plus an imagePath string.
        /// </summary>
        Task DeleteFleetPhotoAsync(string tableName, int rowId, string imagePath);
        /// <summary>
        /// Returns a single string rather than LocalPhoto objects, unlike GetPhotos above.
        /// </summary>
        Task<string> GetLatestPhotos(string tableName, int rowId);
        Task SaveLocalPhotoAsync(LocalPhoto localPhoto);
        /// <summary>
        /// Filters by a username string instead of an id; GetMyFleetVisitsAsync below does the same
        /// for visits.
        /// </summary>
        Task<IReadOnlyCollection<Fleet>> GetMyFleetsAsync(string currUsername);
        Task<List<FleetVisit>> GetMyFleetVisitsAsync(string currUsername);
        Task<bool> UpdateRefreshData(DataRefreshLog refresh);
        Task<bool> UpdateRefreshDataAll();
        Task<Currency> GetCurrencyByFleet(int fleetId);
        /// <summary>
        /// Returns only a bool, while the GetUpdated methods below return the records themselves as
        /// lists.
        /// </summary>
        Task<bool> IsSyncUpRequiredAsync();
        Task<List<Fleet>> GetUpdatedFleetRecords();
        Task<List<FleetNewTire>> GetUpdatedFleetNewTireRecords();
        Task<List<FleetRetread>> GetUpdatedFleetRetreadRecords();
        Task<List<FleetVisit>> GetUpdatedFleetVisitRecords();
        Task<List<Depot>> GetUpdatedDepotRecords();
        Task<List<NewTireProductpending>> GetUpdatedNewTireProductpendingRecords();
        Task DeleteLocalProductPendingPhoto(LocalPhoto localPhoto);
        Task<List<FleetVehicleType>> GetUpdatedFleetVehicleType();
        Task<LocalPhoto> GetPhotoForNewTireProductPending(NewTireProductpending NewTireProductPending);
        Task<List<RetreadProductPending>> GetUpdatedRetreadProductPending();
        Task<LocalPhoto> GetPhotoForRetreadProductPending(RetreadProductPending RetreadProductPending);
        Task ReplaceNewWithActualFleetVehicleTypeAsync(int newlyInsertedFleetVehicleTypeId, int actualFleetVehicleTypeId);
        Task<List<UserProfileUserNotify>> GetUserProfileUserNotifyByUserId();
        Task SaveUserProfileUserNotifyByUserId(List<UserProfileUserNotify> UserProfileUserNotify);
        /// <summary>
        /// The two overloads differ only by list element type. Because List&lt;T&gt; is invariant,
        /// a list of one view type never matches the other overload, and a bare null argument is
        /// ambiguous and does not compile.
        /// </summary>
        Task SaveVehicleTypeNewVehicleLayoutMapping(List<ViewVehicleTypeNewVehicleLayoutMapping> ViewVehicleTypeNewVehicleLayoutMapping);
        Task SaveVehicleTypeNewVehicleLayoutMapping(List<ViewVehicleTypeNewVehicleLayoutMappingWithGroup> ViewVehicleTypeNewVehicleLayoutMappingWithGroup);
        Task<List<ViewVehicleTypeNewVehicleLayoutMapping>> GetVehicleTypeNewVehicleLayoutMapping(string languageCode);
        Task<FleetNewTire> GetFleetNewTireByNewTireProductIdAsync(int newTireProductId, int fleetId);
        Task SaveAllFleetVehicleLayoutsAsync(List<FleetVehicleLayout> fleetVehicleLayouts);
        Task SaveFleetVehicleLayoutsAsync(List<FleetVehicleLayout> fleetVehicleLayouts, string lastDate);
        Task<FleetVehicleLayout> GetFleetVehicleLayoutByVehicleLayout(int fleetId, int vehicleLayoutId);
        Task<List<CompositeModel>> BuildItemList();
        Task<List<CompositeModel>> BuildFavouriteItemList();
        Task<FleetNewTire> GetUnknownFleetNewTireId(int fleetId);
        Task SaveAllAbridgedFleetsAsync(List<FleetAbridgedModel> fleetAbridgedModels);
        Task<List<FleetAbridgedModel>> GetAllAbridgedFleetsAsync();
        Task<FleetAbridgedModel> GetAbridgedFleetByIdAsync(int fleetid);
        Task UpdateIncrementalSyncRecords();
        /// <summary>
        /// The result is an IEnumerable, so it may be produced lazily, and enumerating it twice may
        /// repeat the work.
        /// </summary>
        Task<IEnumerable<FleetVehicleDefault>> GetAllPoliciesByFleet(int fleetId, string languageCode);
        Task<int> GetNextNewFleetRetreadIdAsync();
        Task<int> GetNextNewTireProductPendingIdAsync();
        Task<int> GetNextNewFleetNewTireIdAsync();
        Task<int> GetNextNewFleetDepotIdAsync();
        Task<int> GetNextNewFleetVehicleTypeIdAsync();
        Task<int> GetNextNewFleetVisitIdAsync();
        /// <summary>
        /// Both unit lookups return a byte, so each unit comes back as a small numeric code that
        /// this contract does not define.
        /// </summary>
        Task<byte> GetCountryPressureUnitByFleetIdAsync(int fleetId);
        Task<byte> GetCountryTreadDepthUnitByFleetIdAsync(int fleetId);
        Task<IEnumerable<FleetVehicleSizeGroupRef>> GetFleetVehicleSizeGroupRefFor(int fleetVehicleLayoutId);
        Task<bool> CheckForExistingPolicyWithMatchingName(int fleetId, string policyName);
        /// <summary>
        /// Takes a whole FleetVehicleDefault and returns a list of int ids, so the contract allows
        /// more than one matching policy.
        /// </summary>
        Task<List<int>> GetPolicyIdsWithMatchingDetails(FleetVehicleDefault fleetVehicleDefault);
        Task<FleetVehicleDefault> GetFullPolicyByFleetVehicleDefaultID(int fleetVehicleDefaultId, string languageCode);
        Task<List<Fleet>> GetFleetsByTestInstructionId(int testInstructionId);
        Task<int> SaveFleetsAsync(List<Fleet> fleets);
        Task SaveDepots(List<Depot> depots);

		Task SaveFleetAccountManagersAsync(List<FleetAccountManager> fleetAccountManagers);
		Task<IEnumerable<FleetAccountManager>> GetFleetAccountManagers(int fleetId);
		/// <summary>
		/// Identifies the user by Guid, whereas GetMyFleetsAsync identifies the user by a username
		/// string.
		/// </summary>
		Task<bool> IsAccountManager(int fleetId, Guid userId);
        /// <summary>
        /// fleetId comes first and the list second here, the reverse of SaveFleetContactsAsync and
        /// the other per-fleet saves.
        /// </summary>
        Task SaveFleetTrackedTireStatusesAsync(int fleetId, List<FleetTrackedTireStatus> fleetTrackedTireStatus);
        Task<List<FleetTrackedTireStatus>> GetFleetTrackedTireStatusesAsync(int fleetId);
        Task<PerformanceTrackingOdometerReading> GetPerformanceTrackingOdometerReadingById(int id);
        Task<PerformanceTrackingTire> GetPerformanceTrackingTireById(int id);
        Task<PerformanceTrackingInspection> GetPerformanceTrackingInspectionByUntrackedVehicleInspectionDetailId(int untrackedInspectionId);
        /// <summary>
        /// deleteAll is required rather than optional, so each caller must pick a value.
        /// SavePerformanceTrackingTires and SavePerformanceTrackingOdometerReadings take the same
        /// flag, while SavePerformanceTrackingHistory takes none.
        /// </summary>
        Task SavePerformanceTrackingInspections(IEnumerable<PerformanceTrackingInspection> inspections, bool deleteAll);
        Task SaveUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspections(IEnumerable<UntrackedInspectionDetail> details);
        Task SavePerformanceTrackingTires(IEnumerable<PerformanceTrackingTire> odometerReadings, bool deleteAll);
        Task SavePerformanceTrackingOdometerReadings(IEnumerable<PerformanceTrackingOdometerReading> odometerReadings, bool deleteAll);
        Task SavePerformanceTrackingHistory(IEnumerable<TirePerformanceHistory> historyItems);
        Task SaveFleetPermissionSettingsAsync(List<FleetPermissionSetting> permissionSettings);
        /// <summary>
        /// Keyed by fleet id and a featureKey string, and returns a single FleetPermissionSetting.
        /// </summary>
        Task<FleetPermissionSetting> GetFleetPermissionSettingAsync(int fleetId, string featureKey);
    }
}
