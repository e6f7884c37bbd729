using System.Collections.Generic;
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Http
{
    /// <summary>
    /// Server calls for fleets and everything tied to them. Most downloads come in pairs: a
    /// per-fleet call that takes a last date for incremental fetches, and an "All" or "ByCompany"
    /// call that takes no fleet id.
    /// </summary>
    public interface IFleetHttpRepository
    {
        /// <summary>
        /// Downloads the fleets for current user.
        /// </summary>
        /// <returns>List of <see cref="Fleet"/>.</returns>
        Task<List<Fleet>> DownloadAllFleetsAsync(string lastDate);

        /// <summary>
        /// Downloads the depot for selected fleet.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDate">The last date.</param>
        /// <returns>List of <see cref="Depot"/>.</returns>
        Task<List<Depot>> DownloadDepotsAsync(int fleetId, string lastDate);

        /// <summary>
        /// Downloads all the depots.
        /// </summary>
        /// <returns>List of <see cref="Depot"/>.</returns>
        Task<List<Depot>> DownloadAllDepotsAsync();

        /// <summary>
        /// Takes no fleet id, so the set of depots follows from the signed-in user's favourites.
        /// </summary>
        Task<List<DepotPermissions>> DownloadDepotPermissionsByUserFavoriteAsync();

        Task<List<DepotPermissions>> DownloadDepotPermissionsAsync(int fleetId);

        /// <summary>
        /// Downloads the vehicle types for selected fleet
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDate">The last date.</param>
        /// <returns>List of <see cref="FleetVehicleType"/>.</returns>
        Task<List<FleetVehicleType>> DownloadFleetVehicleTypesAsync(int fleetId, string lastDate);

        /// <summary>
        /// Downloads all fleet vehicle types.
        /// </summary>
        /// <returns>List of <see cref="FleetVehicleType"/>.</returns>
        Task<List<FleetVehicleType>> DownloadAllFleetVehicleTypesAsync();

        /// <summary>
        /// Differs from the call above only in being scoped by company rather than by the current
        /// user.
        /// </summary>
        Task<List<FleetVehicleType>> DownloadAllFleetVehicleTypesByCompanyAsync();


        /// <summary>
        /// Downloads any new tires for selected fleet
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDate">The last date.</param>
        /// <returns>List of <see cref="FleetNewTire"/>.</returns>
        Task<List<FleetNewTire>> DownloadFleetNewTiresAsync(int fleetId, string lastDate);

        /// <summary>
        /// Downloads all fleet new tires.
        /// </summary>
        /// <returns>List of <see cref="FleetNewTire"/>.</returns>
        Task<List<FleetNewTire>> DownloadAllFleetNewTiresAsync();

        /// <summary>
        /// Downloads any retreads for selected fleet
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDate">The last date.</param>
        /// <returns>List of <see cref="FleetRetread"/>.</returns>
        Task<List<FleetRetread>> DownloadFleetRetreadsAsync(int fleetId, string lastDate);

        /// <summary>
        /// Takes no last date, unlike its per-fleet counterpart, so it always fetches the full set.
        /// </summary>
        Task<List<FleetRetread>> DownloadAllFleetRetreadsAsync();

        /// <summary>
        /// Downloads the contacts for selected fleet.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDate">The last date.</param>
        /// <returns>List of <see cref="FleetContact"/>.</returns>
        Task<List<FleetContact>> DownloadFleetContactsAsync(int fleetId, string lastDate);

        /// <summary>
        /// Downloads all fleet contacts.
        /// </summary>
        /// <returns>List of <see cref="FleetContact"/>.</returns>
        Task<List<FleetContact>> DownloadAllFleetContactsAsync();

        /// <summary>
        /// Downloads the target revenue for selected fleet.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDate">The last date.</param>
        /// <returns>List of <see cref="FleetTargetRevenue"/>.</returns>
        Task<List<FleetTargetRevenue>> DownloadFleetTargetRevenuesAsync(int fleetId, string lastDate);

        /// <summary>
        /// Downloads the fleet visits for in the selected fleet.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDate">The last date.</param>
        /// <returns>List of <see cref="FleetVisit"/>.</returns>
        Task<List<FleetVisit>> DownloadFleetVisitsAsync(int fleetId, string lastDate);

        /// <summary>
        /// Downloads the all fleet visits.
        /// </summary>
        /// <returns>List of <see cref="FleetVisit"/>.</returns>
        Task<List<FleetVisit>> DownloadAllFleetVisitsAsync(string lastDate);

        /// <summary>
        /// The "ReplaceLocal" calls return the server's copy by fleet id, for overwriting the local
        /// record.
        /// </summary>
        Task<FleetVisit> ReplaceLocalFleetVisitAsync(int fleetId);

        /// <summary>
        /// Returns a single vehicle type for the fleet, not a list.
        /// </summary>
        Task<FleetVehicleType> ReplaceLocalFleetVehicleAsync(int fleetId);

        /// <summary>
        /// Deletes the fleet visit online.
        /// </summary>
        /// <param name="fleetVisitId">The fleet visit identifier.</param>
        /// <returns><see cref="Result"/>.</returns>
        Task<Result> DeleteFleetVisitOnlineAsync(int fleetVisitId);

        /// <summary>
        /// Downloads the fleet by id.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <returns><see cref="Fleet"/>.</returns>
        Task<Fleet> DownloadFleetAsync(int fleetId);

        /// <summary>
        /// Replaces the local fleet.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <returns><see cref="Fleet"/>.</returns>
        Task<Fleet> ReplaceLocalFleetAsync(int fleetId);

        /// <summary>
        /// These two take the whole local entity rather than an id, so the caller passes its local
        /// copy in.
        /// </summary>
        Task<FleetNewTire> ReplaceLocalFleetNewTire(FleetNewTire fleetNewTire);
        Task<FleetRetread> ReplaceLocalFleetRetread(FleetRetread fleetRetread);

        /// <summary>
        /// Downloads the global values for the application.
        /// </summary>
        /// <returns><see cref="int"/>.</returns>
        Task<int> DownloadGlobalValuesAsync();

        /// <summary>
        /// Unlike the other uploads, this returns a contact-specific result instead of the plain
        /// Result.
        /// </summary>
        Task<FleetContactResult> UploadFleetContactAsync(FleetContact fleetContact);

        /// <summary>
        /// The contact id is passed as a string here, while the other photo uploads take integer
        /// ids.
        /// </summary>
        Task<bool> UploadFleetContactPhotoAsync(System.IO.Stream stream, string FleetContactId, string photoFileName);

        /// <summary>
        /// The uploads from here on return a Result, so callers must check it for success rather
        /// than rely on the call completing.
        /// </summary>
        Task<Result> UploadFleetVehicleAsync(FleetVehicleType fleetVehicle);

        Task<Result> UploadFleetNewTireAsync(FleetNewTire fleetNewTire);

        Task<Result> UploadFleetDepotAsync(Depot Depot);

        Task<Result> UploadFleetRetreadAsync(FleetRetread fleetRetread);

        /// <summary>
        /// A normal upload. The overwrite variant below exists for forcing the local copy over the
        /// server's.
        /// </summary>
        Task<Result> UploadFleetAsync(Fleet fleet);

        /// <summary>
        /// Uploads the fleet. Forced overwrite online
        /// </summary>
        /// <param name="fleet">The fleet.</param>
        /// <returns><see cref="Result"/>.</returns>
        Task<Result> UploadOverwriteOnlineFleetAsync(Fleet fleet);

        /// <summary>
        /// Sends an email using the model file.
        /// </summary>
        /// <param name="tireMaintenanceEmail_Param">The tire maintenance issue email.</param>
        /// <returns><see cref="bool"/></returns>
        Task<bool> SendTireMaintainanceIssueEmailAsync(TireMaintenanceEmail_Param tireMaintenanceEmail_Param);

        /// <summary>
        /// Uploads a retread product directly, while the two calls below upload products still
        /// pending.
        /// </summary>
        Task<Result> UploadRetreadProductAsync(RetreadProduct retreadProduct);

        Task<Result> UploadNewTireProductPendingAsync(NewTireProductpending newTireProductPending);

        Task<Result> UploadRetreadProductPendingAsync(RetreadProductPending retreadProductPending);

        /// <summary>
        /// A normal upload. The overwrite variant below exists for forcing the local copy over the
        /// server's.
        /// </summary>
        Task<Result> UploadFleetVisitAsync(FleetVisit fleetVisit);

        /// <summary>
        /// Uploads the fleet visit Forced overwrite online.
        /// </summary>
        /// <param name="fleetVisit">The fleet visit.</param>
        /// <returns><see cref="Result"/>.</returns>
        Task<Result> UploadOverwriteOnlineFleetVisitAsync(FleetVisit fleetVisit);

        /// <summary>
        /// Looks a vehicle up by fleet and vehicle number, for checking whether it already exists
        /// online.
        /// </summary>
        Task<FleetVehicleType> GetFleetVehicleTypeOnlineAsync(int fleetId, string vehicleNumber);

        /// <summary>
        /// These photo uploads return no value, so a failure can only come through as an exception.
        /// </summary>
        Task UploadFleetPhoto(System.IO.Stream stream, int fleetId, string fileName);

        Task UploadNewTireProductPendingPhoto(System.IO.Stream stream, int NewTireProductPendingId, string fileName);

        Task UploadRetreadProductPendingPhoto(System.IO.Stream stream, int RetreadProductPendingId, string fileName);

        /// <summary>
        /// Fetches the fleet's saving projector from the server.
        /// </summary>
        Task<FleetSavingProjector> ReplaceLocalFleetSavingProjectorAsync(int fleetId);

        /// <summary>
        /// Downloads the fleet photo.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <returns>Byte[]</returns>
        Task<byte[]> DownloadFleetPhotosAsync(int fleetId);

        /// <summary>
        /// Returns the contact photo as raw bytes.
        /// </summary>
        Task<byte[]> GetFleetContactPhoto(int fleetContactId);

        /// <summary>
        /// Looks a vehicle type up by fleet and vehicle layout.
        /// </summary>
        Task<FleetVehicleType> GetFleetVehicleTypeFleetIdAndVehicleLayoutId(int fleetId, int vehicleLayoutId);

        /// <summary>
        /// Takes no arguments, so the results depend on the signed-in user.
        /// </summary>
        Task<List<UserProfileUserNotify>> DownloadUserProfileUserNotifyByUserId();

        /// <summary>
        /// Downloads vehicleType to vehicleLayout mapping
        /// </summary>
        /// <param name="languageCode">The language code.</param>
        /// <returns>List of <see cref="ViewVehicleTypeNewVehicleLayoutMapping"/>.</returns>
        Task<List<ViewVehicleTypeNewVehicleLayoutMapping>> DownloadVehicleTypeNewVehicleLayoutMapping(string languageCode);

        /// <summary>
        /// The same mapping as the call above, with grouping information added.
        /// </summary>
        Task<List<ViewVehicleTypeNewVehicleLayoutMappingWithGroup>> DownloadVehicleTypeNewVehicleLayoutMappingWithGroup(string languageCode);

        /// <summary>
        /// Same three-way scoping as the vehicle types: current user, company, or one fleet from a
        /// last date.
        /// </summary>
        Task<List<FleetVehicleLayout>> DownloadAllFleetVehicleLayoutsAsync();

        Task<List<FleetVehicleLayout>> DownloadAllFleetVehicleLayoutsByCompanyAsync();

        Task<List<FleetVehicleLayout>> DownloadFleetVehicleLayoutsAsync(int fleetId, string lastDate);

        /// <summary>
        /// Returns the short form of each fleet.
        /// </summary>
        Task<List<FleetAbridgedModel>> DownloadAllAbridgedFleetsAsync();

        /// <summary>
        /// Returns the save status and the entity as the server saw it. Callers should check the
        /// status before trusting the entity.
        /// </summary>
        Task<(Model.SaveError.SaveStatus saveStatus, FleetVehicleType fleetVehicle)> AddOrUpdateFleetVehicleType(FleetVehicleType fleetVehicle);

        /// <summary>
        /// The fleet id is passed separately from the default being added.
        /// </summary>
        Task<(Model.SaveError.SaveStatus saveStatus, FleetVehicleDefault fleetVehicleDefault)> AddFleetVehicleDefault(FleetVehicleDefault fleetVehicleDefault, int fleetId);

        Task<List<FleetAccountManager>> DownloadFleetAccountManagersAsync(int fleetId, string lastDate);
        /// <summary>
        /// Note the spelling differs between "Favourite" and "Favorite" across these members, so
        /// search for both forms.
        /// </summary>
        Task<List<FleetAccountManager>> DownloadFleetAccountManagersByUserFavouriteAsync();

        Task<List<FleetTrackedTireStatus>> DownloadFleetTrackedTireStatusesByFleetIdAsync(int fleetId);

        /// <summary>
        /// Performance tracking data is offered per company or per fleet. Only the tire call per
        /// fleet takes a last download date.
        /// </summary>
        Task<List<PerformanceTrackingOdometerReading>> DownloadPerformanceTrackingOdometerReadingByCompany();

        Task<List<PerformanceTrackingOdometerReading>> DownloadPerformanceTrackingOdometerReadingByFleet(int fleetId);

        Task<List<PerformanceTrackingTire>> DownloadPerformanceTrackingTireByCompany();

        Task<List<PerformanceTrackingTire>> DownloadPerformanceTrackingTireByFleet(int fleetId, string lastDownloadDate);

        Task<List<TirePerformanceHistory>> DownloadPerformanceTrackingHistoryByFleet(int fleetId);

        Task<List<PerformanceTrackingInspection>> GetPerformanceTrackingInspectionsByUserFavourite();

        Task<List<PerformanceTrackingInspection>> GetPerformanceTrackingInspectionsByFleetId(int fleetId);

        /// <summary>
        /// Fetches untracked vehicle inspection details that go with the performance-tracked
        /// inspections.
        /// </summary>
        Task<List<UntrackedInspectionDetail>> GetUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspectionsByFleetId(int fleetId);

        Task<List<UntrackedInspectionDetail>> GetUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspectionsByUserFavourite();

        /// <summary>
        /// Returns an IEnumerable, unlike its siblings, which return a List.
        /// </summary>
        Task<IEnumerable<TirePerformanceHistory>> DownloadPerformanceTrackingHistoryByUserFavorite();
        /// <summary>
        /// The radius is in miles, whatever the device's locale.
        /// </summary>
        Task<List<CompositeModel>> GetNearbyDepots(Coordinate currentLocation, int searchRadiusInMiles);

        Task<List<FleetPermissionSetting>> GetFleetPermissionSettingsByUserFavouriteAsync();

        /// <summary>
        /// Takes a last download date, for incremental fetches.
        /// </summary>
        Task<List<FleetPermissionSetting>> GetFleetPermissionSettingsbyFleetIdAsync(int fleetId, string lastDownloadDate);
    }
}
