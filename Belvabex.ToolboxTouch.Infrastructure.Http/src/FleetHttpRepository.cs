/*
 * Maps fleet-related operations onto named server methods under an api/Fleet/ root, and holds no
 * state besides that root, which the constructor sets. Each method builds a relative method
 * string, with any query values formatted into it, and passes it to an inherited helper:
 * DownloadItems for lists, DownloadItem for single values, UploadItems for a sent body with a
 * typed reply, UploadPhoto and DownloadPhoto for images, and DownloadItemWithHeaders when a value
 * travels in a header. Many readers take a lastDate and choose an incremental ByLastDownload
 * method when it is non-empty, or the full method otherwise. Only ReplaceLocalFleetAsync combines
 * two replies; the other methods return the helper's result unchanged, return false without a
 * request, or drop it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Utilities;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;
using Polly;
using Belvabex.ToolboxTouch.Domain;
using System.IO;

namespace Belvabex.ToolboxTouch.Infrastructure.Http.Repositories
{
    /// <summary>
    /// Declares no fields of its own; clientBaseUrl is assigned in the constructor but declared
    /// outside this class.
    /// </summary>
    public class FleetHttpRepository : HttpRepositoryBase, IFleetHttpRepository
    {
        public FleetHttpRepository(IHttpClient httpClient) : base(httpClient)
        {
            // ApiUrl is read once, when the repository is constructed, so changing
            // ApplicationContext.ApiUrl later does not move an existing instance to the new
            // server. InvariantCulture keeps the format independent of the device culture. The
            // root ends in a slash, and every method string below starts without one.
            clientBaseUrl = string.Format(CultureInfo.InvariantCulture, "{0}/api/Fleet/", ApplicationContext.ApiUrl);
        }

        /// <summary>
        /// The second type argument of UploadItems is the reply type, so the caller gets the
        /// server's save status paired with the vehicle type the server sends back rather than a
        /// plain Result.
        /// </summary>
        public async Task<(SaveError.SaveStatus, FleetVehicleType)> AddOrUpdateFleetVehicleType(FleetVehicleType fleetVehicle)
        {
            var by = "AddOrUpdateFleetVehicle";
            return await UploadItems<FleetVehicleType, (SaveError.SaveStatus, FleetVehicleType)>(fleetVehicle, by);
        }

        public async Task<List<Depot>> DownloadAllDepotsAsync()
        {
            var by = "GetAllDepots";
            return await DownloadItems<Depot>(by);
        }

        /// <summary>
        /// Used for fleet sync: a null or empty lastDate asks for every fleet, anything else asks
        /// only for fleets changed since that point.
        /// </summary>
        public async Task<List<Fleet>> DownloadAllFleetsAsync(string lastDate)
        {
            string by;
            // lastDate is appended as-is, with no escaping or format check, so it must already be
            // in the form the server accepts. Example: lastDate null or "" sends GetFleets;
            // lastDate "T" sends GetFleetsByLastDownload?lastDownload=T.
            if (!string.IsNullOrEmpty(lastDate))
            {
                by = "GetFleetsByLastDownload?lastDownload=" + lastDate;
                return await DownloadItems<Fleet>(by);
            }

            by = "GetFleets";
            return await DownloadItems<Fleet>(by);
        }

        public async Task<List<FleetVehicleType>> DownloadAllFleetVehicleTypesAsync()
        {
            var by = "GetAllFleetVehicleTypes";
            return await DownloadItems<FleetVehicleType>(by);
        }

        public async Task<List<FleetVehicleType>> DownloadAllFleetVehicleTypesByCompanyAsync()
        {
            var by = "GetAllFleetVehicleTypesByCompany";
            return await DownloadItems<FleetVehicleType>(by);
        }

      
        /// <summary>
        /// Same full-or-incremental choice as DownloadAllFleetsAsync, but scoped to one fleet.
        /// Example: fleetId 12 with empty lastDate sends GetDepots?fleetId=12; with lastDate "T" it
        /// sends GetDepotsByLastDownload?fleetId=12&amp;lastDownload=T.
        /// </summary>
        public async Task<List<Depot>> DownloadDepotsAsync(int fleetId, string lastDate)
        {
            string by;
            if (!string.IsNullOrEmpty(lastDate))
            {
                by = string.Format("GetDepotsByLastDownload?fleetId={0}&lastDownload={1}", fleetId, lastDate);
                return await DownloadItems<Depot>(by);
            }

            by = string.Format("GetDepots?fleetId={0}", fleetId);
            return await DownloadItems<Depot>(by);
        }

        public async Task<List<DepotPermissions>> DownloadDepotPermissionsByUserFavoriteAsync()
        {
            var by = "GetDepotPermissionsByUserFavorite";
            return await DownloadItems<DepotPermissions>(by);
        }

        /// <summary>
        /// Unlike the depot list, permissions have no incremental variant, so every call fetches
        /// all permissions for the fleet.
        /// </summary>
        public async Task<List<DepotPermissions>> DownloadDepotPermissionsAsync(int fleetId)
        {
            var by = string.Format("GetDepotPermissions?fleetId={0}", fleetId);
            return await DownloadItems<DepotPermissions>(by);
        }

        public async Task<List<FleetVehicleType>> DownloadFleetVehicleTypesAsync(int fleetId, string lastDate)
        {
            string by;
            if (!string.IsNullOrEmpty(lastDate))
            {
                by = string.Format("GetFleetVehicleTypesByLastDownload?fleetId={0}&lastDownload={1}", fleetId, lastDate);
                return await DownloadItems<FleetVehicleType>(by);
            }

            by = string.Format("GetFleetVehicleTypes?fleetId={0}", fleetId);
            return await DownloadItems<FleetVehicleType>(by);
        }

        /// <summary>
        /// The branch only chooses the method string; both cases share the single DownloadItems
        /// call below, so a change to the request handling is made in one place.
        /// </summary>
        public async Task<List<FleetNewTire>> DownloadFleetNewTiresAsync(int fleetId, string lastDate)
        {
            string by;
            if (!string.IsNullOrEmpty(lastDate))
            {
                by = string.Format("GetFleetNewTiresByLastDownload?fleetId={0}&lastDownload={1}", fleetId, lastDate);
            }
            else
            {
                by = string.Format("GetFleetNewTires?fleetId={0}", fleetId);
            }
            return await DownloadItems<FleetNewTire>(by);
        }

        public async Task<List<FleetNewTire>> DownloadAllFleetNewTiresAsync()
        {

            var by = "GetAllFleetNewTires";

            return await DownloadItems<FleetNewTire>(by);
        }

        /// <summary>
        /// Retreads follow the same per-fleet full-or-incremental rule as new tires, keyed by
        /// fleetId and lastDate.
        /// </summary>
        public async Task<List<FleetRetread>> DownloadFleetRetreadsAsync(int fleetId, string lastDate)
        {
            string by;
            if (!string.IsNullOrEmpty(lastDate))
            {
                by = string.Format("GetFleetRetreadsByLastDownload?fleetId={0}&lastDownload={1}", fleetId, lastDate);
            }
            else
            {
                by = string.Format("GetFleetRetreads?fleetId={0}", fleetId);
            }
            return await DownloadItems<FleetRetread>(by);
        }

        public async Task<List<FleetRetread>> DownloadAllFleetRetreadsAsync()
        {

            var by = "GetAllFleetRetreads";

            return await DownloadItems<FleetRetread>(by);
        }

        public async Task<List<FleetContact>> DownloadFleetContactsAsync(int fleetId, string lastDate)
        {
            string by;
            if (!string.IsNullOrEmpty(lastDate))
            {
                by = string.Format("GetFleetContactsByLastDownload?fleetId={0}&lastDownload={1}", fleetId, lastDate);
            }
            else
            {
                by = string.Format("GetFleetContacts?fleetId={0}", fleetId);
            }
            return await DownloadItems<FleetContact>(by);
        }

        public async Task<List<FleetContact>> DownloadAllFleetContactsAsync()
        {

            var by = "GetAllFleetContacts";

            return await DownloadItems<FleetContact>(by);
        }

        /// <summary>
        /// An empty lastDate fetches all target revenues for the fleet; otherwise only those the
        /// server reports as changed since lastDate.
        /// </summary>
        public async Task<List<FleetTargetRevenue>> DownloadFleetTargetRevenuesAsync(int fleetId, string lastDate)
        {
            string by;
            if (!string.IsNullOrEmpty(lastDate))
            {
                by = string.Format("GetFleetTargetRevenuesByLastDownload?fleetId={0}&lastDownload={1}", fleetId,
                    lastDate);
            }
            else
            {
                by = string.Format("GetFleetTargetRevenues?fleetId={0}", fleetId);
            }

            return await DownloadItems<FleetTargetRevenue>(by);
        }

        public async Task<List<FleetVisit>> DownloadFleetVisitsAsync(int fleetId, string lastDate)
        {
            string by;
            if (!string.IsNullOrEmpty(lastDate))
            {
                by = string.Format("GetFleetVisitsByLastDownload?fleetId={0}&lastDownload={1}", fleetId, lastDate);
            }
            else
            {
                by = string.Format("GetFleetVisits?fleetId={0}", fleetId);
            }
            return await DownloadItems<FleetVisit>(by);
        }

        /// <summary>
        /// Like DownloadAllFleetsAsync this spans every fleet, so it takes only lastDate and no
        /// fleetId.
        /// </summary>
        public async Task<List<FleetVisit>> DownloadAllFleetVisitsAsync(string lastDate)
        {
            string by;
            if (!string.IsNullOrEmpty(lastDate))
            {
                by = "GetAllFleetVisitsByLastDownload?lastDownload=" + lastDate;
            }
            else
            {
                by = "GetAllFleetVisits";
            }

            return await DownloadItems<FleetVisit>(by);
        }

        /// <summary>
        /// The argument is named fleetId but is sent as the fleetVisitId query value, so callers
        /// pass a visit id here. Example: 55 sends GetFleetVisit?fleetVisitId=55.
        /// </summary>
        public async Task<FleetVisit> ReplaceLocalFleetVisitAsync(int fleetId)
        {
            var by = string.Format("GetFleetVisit?fleetVisitId={0}", fleetId);
            var item = await DownloadItem<FleetVisit>(by);
            return item;
        }

        /// <summary>
        /// Fetches one vehicle type by its own id, not by fleet, for the caller to overwrite its
        /// local copy with.
        /// </summary>
        public async Task<FleetVehicleType> ReplaceLocalFleetVehicleAsync(int fleetvehicleId)
        {
            var by = string.Format("GetFleetVehicleTypeById?fleetvehicleId={0}", fleetvehicleId);
            var item = await DownloadItem<FleetVehicleType>(by);
            return item;
        }

        /// <summary>
        /// The deletion is issued through DownloadItem, the same helper the single-item reads use,
        /// and the server's Result is returned unchanged for the caller to inspect.
        /// </summary>
        public async Task<Result> DeleteFleetVisitOnlineAsync(int fleetVisitId)
        {
            var by = "DeleteFleetVisit?fleetVisitId=" + fleetVisitId;
            var item = await DownloadItem<Result>(by);
            return item;
        }

        /// <summary>
        /// Returns the fleet exactly as the server sends it; ReplaceLocalFleetAsync below sends the
        /// same request and then adds the completion percentage.
        /// </summary>
        public async Task<Fleet> DownloadFleetAsync(int fleetId)
        {
            var by = string.Format("GetFleet?fleetId={0}", fleetId);
            var item = await DownloadItem<Fleet>(by);
            return item;
        }

        /// <summary>
        /// Makes two requests in sequence: the second starts only after the first has returned, and
        /// its integer is written into the fleet object from the first reply.
        /// </summary>
        public async Task<Fleet> ReplaceLocalFleetAsync(int fleetId)
        {
            var by = string.Format("GetFleet?fleetId={0}", fleetId);
            var fleet = await DownloadItem<Fleet>(by);
            by = string.Format("GetFleetProfileCompletionPercentage?fleetId={0}", fleetId);
            // CompletionPercentage is not filled by GetFleet itself, so a caller that needs it
            // must use this method rather than DownloadFleetAsync.
            fleet.CompletionPercentage = await DownloadItem<int>(by);
            return fleet;
        }

        /// <summary>
        /// The row is looked up by the pair of fleet and product ids rather than by its own id.
        /// Example: FleetId 7 and NewTireProductId 15 send
        /// GetFleetNewTireByFleetAndNewTireProduct?fleetId=7&amp;newTireProductId=15.
        /// </summary>
        public async Task<FleetNewTire> ReplaceLocalFleetNewTire(FleetNewTire fleetNewTire)
        {
            var by = "GetFleetNewTireByFleetAndNewTireProduct?fleetId=" + fleetNewTire.FleetId + "&newTireProductId=" +
                     fleetNewTire.NewTireProductId;
            var item = await DownloadItem<FleetNewTire>(by);
            return item;
        }

        /// <summary>
        /// Same pair-keyed lookup as ReplaceLocalFleetNewTire, using RetreadProductId in place of
        /// NewTireProductId.
        /// </summary>
        public async Task<FleetRetread> ReplaceLocalFleetRetread(FleetRetread fleetRetread)
        {
            var by = "GetFleetRetreadByFleetAndRetreadProduct?fleetId=" + fleetRetread.FleetId + "&retreadProductId=" +
                     fleetRetread.RetreadProductId;
            var item = await DownloadItem<FleetRetread>(by);
            return item;
        }

        /// <summary>
        /// The method name does not match what it calls: the server method is
        /// GetIncompleteFleetListPercentage, and its single integer is returned.
        /// </summary>
        public async Task<int> DownloadGlobalValuesAsync()
        {
            var by = "GetIncompleteFleetListPercentage";
            var item = await DownloadItem<int>(by);
            return item;
        }

        /// <summary>
        /// Both ids go in the query string. Example: fleetId 3 and vehicleLayoutId 9 send
        /// ...?fleetId=3&amp;vehicleLayoutId=9.
        /// </summary>
        public async Task<FleetVehicleType> GetFleetVehicleTypeFleetIdAndVehicleLayoutId(int fleetId, int vehicleLayoutId)
        {
            var by = string.Format("GetFleetVehicleTypeByFleetIdANDVehicleLayoutId?fleetId={0}&vehicleLayoutId={1}", fleetId, vehicleLayoutId);
            var result = await DownloadItem<FleetVehicleType>(by);
            return result;
        }




        #region Upload

        public async Task<FleetContactResult> UploadFleetContactAsync(FleetContact fleetContact)
        {
            var by = "SaveFleetContact";
            // The reply is read as a FleetContactResult rather than the plain Result used by the
            // other Save methods.
            return await UploadItems<FleetContact, FleetContactResult>(fleetContact, by);
        }

        public async Task<bool> UploadFleetContactPhotoAsync(Stream stream, string FleetContactId, string photoFileName)
        {
            var result = false;
            // With a null or empty photoFileName no request is made and false is returned, so
            // false covers both "nothing to upload" and a failed upload.
            if (!string.IsNullOrEmpty(photoFileName))
            {
                var webUploadMethod = "UploadContactPhoto";
                var photoUpload = new PhotoUpload
                {
                    Stream = stream,
                    StreamName = "FleetContactPhoto",
                    PhotoFileName = photoFileName,
                    Parameter = new KeyValuePair<string, string>("FleetContactId", FleetContactId.ToString())
                };
                // Returns whatever UploadPhoto reports, which is the only way a caller learns
                // whether the photo reached the server.
                return await UploadPhoto(photoUpload, webUploadMethod);
            }

            return result;
        }

        public async Task<Result> UploadFleetVehicleAsync(FleetVehicleType fleetVehicle)
        {
            var by = "SaveFleetVehicle";
            return await UploadItems<FleetVehicleType, Result>(fleetVehicle, by);
        }

        public async Task<Result> UploadFleetNewTireAsync(FleetNewTire fleetNewTire)
        {
            var by = "SaveFleetNewTire";
            return await UploadItems<FleetNewTire, Result>(fleetNewTire, by);
        }

        public async Task<Result> UploadFleetDepotAsync(Depot Depot)
        {
            var by = "SaveFleetDepot";
            return await UploadItems<Depot, Result>(Depot, by);
        }

        public async Task<Result> UploadFleetRetreadAsync(FleetRetread fleetRetread)
        {
            var by = "SaveFleetRetread";
            return await UploadItems<FleetRetread, Result>(fleetRetread, by);
        }

        public async Task<Result> UploadFleetAsync(Fleet fleet)
        {
            var by = "SaveFleet";
            return await UploadItems<Fleet, Result>(fleet, by);
        }


        public async Task<Result> UploadOverwriteOnlineFleetAsync(Fleet fleet)
        {
            // ForceUpdateFleet is a separate server method from SaveFleet; which one is called
            // decides how the server treats the online copy, and the client sends the same Fleet
            // body to both.
            var by = "ForceUpdateFleet";
            return await UploadItems<Fleet, Result>(fleet, by);
        }

        public async Task<bool> SendTireMaintainanceIssueEmailAsync(TireMaintenanceEmail_Param param)
        {
            var result = false;
            // No request is made when param.To is null or empty, and false is returned; param
            // itself must not be null, since To is read before the check.
            if (!string.IsNullOrEmpty(param.To))
            {
                var by = "SendTireMaintainanceIssueEmail";
                // The reply type is bool here, so the caller gets the server's answer directly
                // rather than a Result.
                return await UploadItems<TireMaintenanceEmail_Param, bool>(param, by);
            }

            return result;
        }


        public async Task<Result> UploadRetreadProductAsync(RetreadProduct retreadProduct)
        {
            var by = "SaveRetreadProduct";
            return await UploadItems<RetreadProduct, Result>(retreadProduct, by);
        }

        public async Task<Result> UploadNewTireProductPendingAsync(NewTireProductpending newTireProductPending)
        {
            var by = "SaveNewTireProductPending";
            return await UploadItems<NewTireProductpending, Result>(newTireProductPending, by);
        }

        public async Task<Result> UploadRetreadProductPendingAsync(RetreadProductPending retreadProductPending)
        {
            var by = "SaveRetreadProductPending";
            return await UploadItems<RetreadProductPending, Result>(retreadProductPending, by);
        }

        public async Task<Result> UploadFleetVisitAsync(FleetVisit fleetVisit)
        {
            var by = "SaveFleetVisit";
            return await UploadItems<FleetVisit, Result>(fleetVisit, by);
        }


        public async Task<Result> UploadOverwriteOnlineFleetVisitAsync(FleetVisit fleetVisit)
        {
            // Sends the visit to ForceUpdateFleetVisit instead of SaveFleetVisit; the body is
            // identical to UploadFleetVisitAsync.
            var by = "ForceUpdateFleetVisit";
            return await UploadItems<FleetVisit, Result>(fleetVisit, by);
        }



        public async Task<FleetVehicleType> GetFleetVehicleTypeOnlineAsync(int fleetId, string vehicleNumber)
        {
            // fleetId goes in the query string, while vehicleNumber travels as a header built
            // below.
            var by = "GetFleetVehicleType?fleetId=" + fleetId;

            var httpHeaders = new Dictionary<string, string>();
            // Sending vehicleNumber as a header keeps its raw text out of the query string, where
            // it would otherwise be inserted unescaped.
            httpHeaders.Add("vehicleNumber", vehicleNumber);

            return await DownloadItemWithHeaders<FleetVehicleType>(by, httpHeaders);
        }

        public async Task UploadFleetPhoto(Stream stream, int fleetId, string fileName)
        {
            var webUploadMethod = "UploadFleetPhoto";
            var request = new PhotoUpload
            {
                Stream = stream,
                StreamName = "FleetPhoto",
                PhotoFileName = fileName,
                Parameter = new KeyValuePair<string, string>("FleetId", fleetId.ToString())
            };
            // The UploadPhoto result is awaited but not returned, unlike
            // UploadFleetContactPhotoAsync, so callers of this method cannot tell success from
            // failure except by an exception.
            await UploadPhoto(request, webUploadMethod);
        }

        public async Task UploadNewTireProductPendingPhoto(Stream stream, int NewTireProductPendingId, string fileName)
        {
            var webUploadMethod = "UploadNewTireProductPendingPhoto";
            var request = new PhotoUpload
            {
                Stream = stream,
                StreamName = "NewTireProductPhoto",
                PhotoFileName = fileName,
                Parameter = new KeyValuePair<string, string>("NewTireProductId", NewTireProductPendingId.ToString())
            };
            await UploadPhoto(request, webUploadMethod);
        }

        public async Task UploadRetreadProductPendingPhoto(Stream stream, int RetreadProductPendingId, string fileName)
        {
            var webUploadMethod = "UploadRetreadProductPendingPhoto";
            var request = new PhotoUpload
            {
                Stream = stream,
                StreamName = "RetreadProductPhoto",
                PhotoFileName = fileName,
                Parameter = new KeyValuePair<string, string>("RetreadProductId", RetreadProductPendingId.ToString())
            };
            await UploadPhoto(request, webUploadMethod);
        }

        /// <summary>
        /// Fetches the saving projector for a single fleet so the caller can replace its local
        /// copy.
        /// </summary>
        public async Task<FleetSavingProjector> ReplaceLocalFleetSavingProjectorAsync(int fleetId)
        {
            var by = string.Format("GetFleetSavingProjector?fleetId={0}", fleetId);
            var item = await DownloadItem<FleetSavingProjector>(by);
            return item;
        }

        public async Task<byte[]> DownloadFleetPhotosAsync(int fleetId)
        {
            var by = string.Format("GetFleetPhoto?fleetId={0}", fleetId);
            // DownloadPhoto returns raw image bytes rather than a deserialized model.
            var item = await DownloadPhoto(by);
            return item;
        }

        public async Task<byte[]> GetFleetContactPhoto(int fleetContactId)
        {
            // Uses String.Format, which is the same method as string.Format; the contact id forms
            // the only query value.
            var by = String.Format("GetFleetContactPhoto?fleetContactId={0}", fleetContactId);
            return await DownloadPhoto(by);
        }

        #endregion Upload

        #region User

        public async Task<List<UserProfileUserNotify>> DownloadUserProfileUserNotifyByUserId()
        {
            var by = "GetUserProfileUserNotifyByUserId";
            // Takes no user id argument; the method name says ByUserId, but nothing from this
            // class identifies the user.
            return await DownloadItems<UserProfileUserNotify>(by);
        }

        #endregion

        #region VehicleType
        public async Task<List<ViewVehicleTypeNewVehicleLayoutMapping>> DownloadVehicleTypeNewVehicleLayoutMapping(string languageCode)
        {
            // languageCode is appended without escaping, so it must already be query-safe.
            // Example: "en" sends GetVehicleTypeNewVehicleLayoutMapping?languageCode=en.
            var by = "GetVehicleTypeNewVehicleLayoutMapping?languageCode=" + languageCode;
            return await DownloadItems<ViewVehicleTypeNewVehicleLayoutMapping>(by);
        }

        public async Task<List<ViewVehicleTypeNewVehicleLayoutMappingWithGroup>> DownloadVehicleTypeNewVehicleLayoutMappingWithGroup(string languageCode)
        {
            // Same query as the method above, but against the WithGroup server method, whose reply
            // type carries the grouping.
            var by = "GetVehicleTypeNewVehicleLayoutMappingWithGroup?languageCode=" + languageCode;
            return await DownloadItems<ViewVehicleTypeNewVehicleLayoutMappingWithGroup>(by);
        }


        #endregion

        #region VehicleLayout
        public async Task<List<FleetVehicleLayout>> DownloadAllFleetVehicleLayoutsAsync()
        {
            var by = "GetAllFleetVehicleLayouts";
            return await DownloadItems<FleetVehicleLayout>(by);
        }

        public async Task<List<FleetVehicleLayout>> DownloadAllFleetVehicleLayoutsByCompanyAsync()
        {
            var by = "GetAllFleetVehicleLayoutsByCompany";
            return await DownloadItems<FleetVehicleLayout>(by);
        }

        /// <summary>
        /// Same full-or-incremental choice as the other per-fleet readers: an empty lastDate
        /// selects GetFleetVehicleLayouts, anything else selects the ByLastDownload method.
        /// </summary>
        public async Task<List<FleetVehicleLayout>> DownloadFleetVehicleLayoutsAsync(int fleetId,string lastDate)
        {
            string by;
            if (!string.IsNullOrEmpty(lastDate))
            {
                by = string.Format("GetFleetVehicleLayoutsByLastDownload?fleetId={0}&lastDownload={1}", fleetId, lastDate);
                return await DownloadItems<FleetVehicleLayout>(by);
            }

            by = string.Format("GetFleetVehicleLayouts?fleetId={0}", fleetId);
            return await DownloadItems<FleetVehicleLayout>(by);
        }

        #endregion

        #region Fleet

        public async Task<List<FleetAbridgedModel>> DownloadAllAbridgedFleetsAsync()
        {
            var by = "GetAbridgedFleets";
            return await DownloadItems<FleetAbridgedModel>(by);
        }

        public async Task<(SaveError.SaveStatus, FleetVehicleDefault)> AddFleetVehicleDefault(FleetVehicleDefault fleetVehicleDefault, int fleetId)
        {
            var by = "AddFleetVehicleDefault";
            // The vehicle default and fleet id travel together as one tuple body rather than as a
            // query value, and the reply pairs a SaveStatus with the default the server returns.
            return await UploadItems<(FleetVehicleDefault, int), (SaveError.SaveStatus, FleetVehicleDefault)>((fleetVehicleDefault, fleetId), by);
        }

        public async Task<List<FleetAccountManager>> DownloadFleetAccountManagersAsync(int fleetId, string lastDownload)
        {
            // Unlike the branching readers, this always calls the same method. A null lastDownload
            // formats as empty text. Example: fleetId 4 and null send
            // GetFleetAccountManagersByFleetId?fleetId=4&lastDownload=.
            var by = string.Format("GetFleetAccountManagersByFleetId?fleetId={0}&lastDownload={1}", fleetId, lastDownload);
            return await DownloadItems<FleetAccountManager>(by);
        }

        public async Task<List<FleetAccountManager>> DownloadFleetAccountManagersByUserFavouriteAsync()
        {
            var by = "GetFleetAccountManagersByUserFavourite";
            return await DownloadItems<FleetAccountManager>(by);
        }
        #endregion

        #region FleetTrackedTireStatus

        public async Task<List<FleetTrackedTireStatus>> DownloadFleetTrackedTireStatusesByFleetIdAsync(int fleetId)
        {
            var by = string.Format("GetFleetTrackedTireStatusesByFleetId?fleetId={0}", fleetId);
            return await DownloadItems<FleetTrackedTireStatus>(by);
        }

        #endregion

        #region Fleet Perfromance

        public async Task<List<PerformanceTrackingOdometerReading>> DownloadPerformanceTrackingOdometerReadingByCompany()
        {
            var by = "GetPerformanceTrackingOdometerReadingsByCompany";
            return await DownloadItems<PerformanceTrackingOdometerReading>(by);
        }

        public async Task<List<PerformanceTrackingOdometerReading>> DownloadPerformanceTrackingOdometerReadingByFleet(int fleetId)
        {
            var by = string.Format("GetPerformanceTrackingOdometerReadingsByFleet?fleetId={0}", fleetId);
            return await DownloadItems<PerformanceTrackingOdometerReading>(by);
        }

        public async Task<List<PerformanceTrackingTire>> DownloadPerformanceTrackingTireByCompany()
        {
            var by = "GetPerformanceTrackingTiresByCompany";
            return await DownloadItems<PerformanceTrackingTire>(by);
        }

        public async Task<List<PerformanceTrackingTire>> DownloadPerformanceTrackingTireByFleet(int fleetId,string lastDownloadDate)
        {
            // Always sends lastDownload, with no branch. A null lastDownloadDate is formatted as
            // an empty value, not omitted.
            var by = string.Format("GetPerformanceTrackingTiresByFleetId?fleetId={0}&lastDownload={1}", fleetId, lastDownloadDate);
            return await DownloadItems<PerformanceTrackingTire>(by);
        }

        public async Task<List<PerformanceTrackingInspection>> GetPerformanceTrackingInspectionsByUserFavourite()
        {
            var by = "GetPerformanceTrackingInspectionsByUserFavourite";
            return await DownloadItems<PerformanceTrackingInspection>(by);
        }

        public async Task<List<PerformanceTrackingInspection>> GetPerformanceTrackingInspectionsByFleetId(int fleetId)
        {
            var by = string.Format("GetPerformanceTrackingInspectionsByFleetId?fleetId={0}", fleetId);
            // Returns all performance-tracking inspections for one fleet; there is no lastDate
            // variant.
            return await DownloadItems<PerformanceTrackingInspection>(by);
        }

        public async Task<List<UntrackedInspectionDetail>> GetUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspectionsByFleetId(int fleetId)
        {
            var by = string.Format("GetUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspectionsByFleetId?fleetId={0}", fleetId);
            return await DownloadItems<UntrackedInspectionDetail>(by);
        }

        public async Task<List<UntrackedInspectionDetail>> GetUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspectionsByUserFavourite()
        {
            var by = "GetUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspectionsByUserFavourite";
            return await DownloadItems<UntrackedInspectionDetail>(by);
        }

        public async Task<List<TirePerformanceHistory>> DownloadPerformanceTrackingHistoryByFleet(int fleetId)
        {
            var by = string.Format("GetPerformanceTrackingTireHistoryByFleetId?fleetId={0}", fleetId);
            return await DownloadItems<TirePerformanceHistory>(by);
        }

        /// <summary>
        /// DownloadItems yields a List, returned through the wider IEnumerable type that the
        /// signature declares.
        /// </summary>
        public async Task<IEnumerable<TirePerformanceHistory>> DownloadPerformanceTrackingHistoryByUserFavorite()
        {
            var by = "GetPerformanceTrackingTireHistoryByUserFavorite";
            return await DownloadItems<TirePerformanceHistory>(by);
        }

        #endregion

        #region Mobile Procedures

        /// <summary>
        /// Not async: the task from DownloadItems is returned directly. An exception while building
        /// the string, such as from a null currentLocation, is therefore thrown at the call and not
        /// when the task is awaited.
        /// </summary>
        public Task<List<CompositeModel>> GetNearbyDepots(Coordinate currentLocation, int searchRadiusInMiles)
        {
            // InvariantCulture keeps a dot as the decimal separator. Example: under a culture with
            // a comma separator, a latitude of 51.5 would otherwise be sent as 51,5.
            var by = string.Format(CultureInfo.InvariantCulture, "GetNearbyDepots?latitude={0}&longitude={1}&searchRadiusInMiles={2}", currentLocation.Latitude, currentLocation.Longitude, searchRadiusInMiles);
            return DownloadItems<CompositeModel>(by);
        }

        public Task<List<FleetPermissionSetting>> GetFleetPermissionSettingsByUserFavouriteAsync()
        {
            // Returns the helper's task directly, like GetNearbyDepots, without an async wrapper.
            return DownloadItems<FleetPermissionSetting>("GetFleetPermissionSettingsByUserFavourite");
        }

        public async Task<List<FleetPermissionSetting>> GetFleetPermissionSettingsbyFleetIdAsync(int fleetId, string lastDownloadDate)
        {
            // No culture is given, so the current culture formats fleetId. As in the
            // account-manager query, a null lastDownloadDate is sent as an empty lastDownload
            // value.
            var by = string.Format("GetFleetPermissionSettingsbyFleetId?fleetId={0}&lastDownload={1}", fleetId, lastDownloadDate);
            return await DownloadItems<FleetPermissionSetting>(by);
        }

        #endregion  Mobile Procedures
    }
}
