using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Utilities;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.Http.Repositories
{
    [ExcludeFromCodeCoverage]
    public class TrackedTireHttpRepository : HttpRepositoryBase, ITrackedTireHttpRepository
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="TrackedTireHttpRepository"/> class.
        /// </summary>
        /// <param name="httpClient">The http client.</param>
        public TrackedTireHttpRepository(IHttpClient httpClient)
        : base(httpClient)
        {
            // The base address is read once here, so a later change to ApplicationContext.ApiUrl
            // does not reach an existing instance; every request path below is appended to this
            // string and relies on its trailing slash.
            clientBaseUrl = ApplicationContext.ApiUrl + "/api/TrackedTire/";
        }


        /// <summary>
        /// Gets all tracked tire odometer readings by fleet identifier.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <returns></returns>
        public async Task<List<OdometerReading>> GetAllOdometerReadingsByFleetId(int fleetId, string lastDownload)
        {
            string mScriptUrlPattern;


            // A non-empty lastDownload selects the incremental endpoint; null or empty asks for
            // the full set, so an empty string never reaches the query string.
            if (!string.IsNullOrEmpty(lastDownload))
            {
                // lastDownload is appended as given, with no URL encoding, so the caller must
                // supply a value already safe to place in a query string.
                mScriptUrlPattern = "GetAllOdometerReadingsByLastDownload?lastDownload=" +  lastDownload;
            }
            else
            {
                mScriptUrlPattern = "GetAllOdometerReadings";
            }

            // Here the fleet travels as a "FleetId" request header rather than in the query
            // string, so the server action must read it from the headers.
            var addition = new Dictionary<string, string>();
            addition.Add("FleetId", fleetId.ToString());

            return await DownloadItemsWithHeaders<OdometerReading>(mScriptUrlPattern, addition);
        }

        /// <summary>
        /// Gets the tracked tire fitment histories by fleet identifier.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDownload">The last download time.</param>
        /// <returns></returns>
        public async Task<List<TrackedTireFitmentHistory>> GetAllTrackedTireFitmentHistorysbyFleetId(int fleetId, string lastDownload)
        {
            // Unlike the odometer and inspection downloads, lastDownload is always sent; a null or
            // empty value formats to an empty "lastDownload=" and the server decides what that
            // means.
            var mScriptUrlPattern = string.Format("GetAllTrackedTireFitmentHistorysbyFleetId?fleetId={0}&lastDownload={1}", fleetId, lastDownload);

            return await DownloadItems<TrackedTireFitmentHistory>(mScriptUrlPattern);
        }

        /// <summary>
        /// Gets the tracked tire inspection by fleet identifier.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDownload">The last download time.</param>
        /// <returns></returns>
        public async Task<List<TrackedTireInspection>> GetAllTrackedTireInspections(int fleetId, string lastDownload)
        {
            string mScriptUrlPattern;

            // Same split as the odometer download: an incremental endpoint when lastDownload has a
            // value, the full one otherwise, with the fleet sent as a header.
            if (!string.IsNullOrEmpty(lastDownload))
            {
                mScriptUrlPattern = "GetAllTrackedTireInspectionsByLastDownload?lastDownload=" + lastDownload;
            }
            else
            {
                mScriptUrlPattern = "GetAllTrackedTireInspections";
            }

            var addition = new Dictionary<string, string>();
            addition.Add("FleetId", fleetId.ToString());

            return await DownloadItemsWithHeaders<TrackedTireInspection>(mScriptUrlPattern, addition);
        }

        /// <summary>
        /// Gets all tracked tire other costs byfleet identifier.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDownload">The last download.</param>
        /// <returns></returns>
        public async Task<List<TrackedTireOtherCost>> GetAllTrackedTireOtherCostsbyFleetId(int fleetId, string lastDownload)
        {
            var mScriptUrlPattern = string.Format("GetAllTrackedTireOtherCostsbyFleetId?fleetId={0}&lastDownload={1}", fleetId, lastDownload);
            return await DownloadItems<TrackedTireOtherCost>(mScriptUrlPattern);
        }

        /// <summary>
        /// Gets the tracked tire retread history by fleet identifier.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDownload">The last download time.</param>
        /// <returns></returns>
        public async Task<List<TrackedTireRetreadHistory>> GetAllTrackedTireRetreadHistorysbyFleetId(int fleetId, string lastDownload)
        {
            string mScriptUrlPattern;

            mScriptUrlPattern = string.Format("GetAllTrackedTireRetreadHistorysbyFleetId?fleetId={0}&lastDownload={1}", fleetId, lastDownload);

            return await DownloadItems<TrackedTireRetreadHistory>(mScriptUrlPattern);
        }

        /// <summary>
        /// Gets all tracked tiresby fleet identifier.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDownload">The last download.</param>
        /// <returns></returns>
        public async Task<List<TrackedTire>> GetAllTrackedTiresbyFleetId(int fleetId, string lastDownload)
        {
            // This query spells the key "LastDownload" with a capital L where the other downloads
            // use "lastDownload"; the server has to match it as written.
            var mScriptUrlPattern = string.Format("GetAllTrackedTiresbyFleetId?fleetId={0}&LastDownload={1}", fleetId, lastDownload);
            return await DownloadItems<TrackedTire>(mScriptUrlPattern);
        }

        /// <summary>
        /// Gets the tracked tire by identifier.
        /// </summary>
        /// <param name="trackedTireId">The tracked tire identifier.</param>
        /// <returns></returns>
        public async Task<TrackedTire> GetTrackedTireById(int trackedTireId)
        {
            var mScriptUrlPattern = string.Format("GetTrackedTireById?trackedTireId={0}", trackedTireId);
            return await DownloadItem<TrackedTire>(mScriptUrlPattern);
        }

        public async Task<List<TrackedTire>> GetTrackedTireByVehicleId(int individualVehicleId, string lastDownload)
        {
            var mScriptUrlPattern = string.Format("GetTrackedTireByVehicleId?individualVehicleId={0}&lastDownload={1}", individualVehicleId, lastDownload);
            return await DownloadItems<TrackedTire>(mScriptUrlPattern);
        }

        public async Task<List<TrackedTireFitmentHistory>> GetTrackedTireFitmentHistoryByVehicleId(int vehicleId, string lastDownload)
        {
            var mScriptUrlPattern = string.Format("GetTrackedTireFitmentHistoryByVehicleId?vehicleId={0}&lastDownload={1}", vehicleId, lastDownload);
            return await DownloadItems<TrackedTireFitmentHistory>(mScriptUrlPattern);
        }

        public async Task<List<TrackedTireInspection>> GetTrackedTireInspectionByVehicleId(int vehicleId, string lastDownload)
        {
            var mScriptUrlPattern = string.Format("GetTrackedTireInspectionByVehicleId?vehicleId={0}&lastDownload={1}", vehicleId, lastDownload);
            return await DownloadItems<TrackedTireInspection>(mScriptUrlPattern);
        }

        /// <summary>
        /// Uploads the odo meter reading asynchronous.
        /// </summary>
        /// <param name="odometerReading">The odometer reading.</param>
        /// <returns></returns>
        public async Task<Result> UploadOdoMeterReadingAsync(OdometerReading odometerReading)
        {
            string mScriptUrlPattern = "SaveOdometerReading";
            return await UploadItems<OdometerReading>(odometerReading, mScriptUrlPattern);
        }

        /// <summary>
        /// Uploads the tracker inspection model asynchronous.
        /// </summary>
        /// <param name="trackerInspectionModel">The tracker inspection model.</param>
        /// <returns>It's the list of TireID => SerialNumber duplicates we found from SAVING the tracker inspection.</returns>
        public async Task<List<TrackerInspectionResultModel>> UploadTrackerInspectionModelAsync(TrackerInspectionModel trackerInspectionModel)
        {
            string mScriptUrlPattern = "SaveTrackerInspection";
            return await UploadItems<TrackerInspectionModel, List<TrackerInspectionResultModel>>(trackerInspectionModel, mScriptUrlPattern);
        }

        /// <summary>
        /// Uploads the tracked tire asynchronous.
        /// </summary>
        /// <param name="trackedTire">The tracked tire.</param>
        /// <returns></returns>
        public async Task<TrackedTireResultModel> UploadTrackedTireAsync(TrackedTire trackedTire)
        {
            string mScriptUrlPattern = "SaveTrackedTire";
            return await UploadItems<TrackedTire, TrackedTireResultModel>(trackedTire, mScriptUrlPattern);
        }

        /// <summary>
        /// Uploads the tracked tire fitment history asynchronous.
        /// </summary>
        /// <param name="trackedTireFitmentHistory">The tracked tire fitment history.</param>
        /// <returns></returns>
        public async Task<TrackedTireResultModel> UploadTrackedTireFitmentHistoryAsync(TrackedTireFitmentHistory trackedTireFitmentHistory)
        {
            string mScriptUrlPattern = "SaveTrackedTireFitmentHistory";
            return await UploadItems<TrackedTireFitmentHistory, TrackedTireResultModel>(trackedTireFitmentHistory, mScriptUrlPattern);
        }

        /// <summary>
        /// Uploads the tracked tire retread history asynchronous.
        /// </summary>
        /// <param name="trackedTireRetreadHistory">The tracked tire retread history.</param>
        /// <returns></returns>
        public async Task<TrackedTireResultModel> UploadTrackedTireRetreadHistoryAsync(TrackedTireRetreadHistory trackedTireRetreadHistory)
        {
            string mScriptUrlPattern = "SaveTrackedTireRetreadHistory";
            return await UploadItems<TrackedTireRetreadHistory, TrackedTireResultModel>(trackedTireRetreadHistory, mScriptUrlPattern);
        }

        /// <summary>
        /// Uploads the tracked tire other cost asynchronous.
        /// </summary>
        /// <param name="trackedTireOtherCost">The tracked tire other cost.</param>
        /// <returns></returns>
        public async Task<TrackedTireResultModel> UploadTrackedTireOtherCostAsync(TrackedTireOtherCost trackedTireOtherCost)
        {
            string mScriptUrlPattern = "SaveTrackedTireOtherCost";
            return await UploadItems<TrackedTireOtherCost, TrackedTireResultModel>(trackedTireOtherCost, mScriptUrlPattern);
        }

        /// <summary>
        /// Returns odometer by individual vehicle identifier.
        /// </summary>
        /// <param name="individualVehicleId">The individual vehicle identifier.</param>
        /// <returns></returns>
        public async Task<OdometerReading> GetOdometerbyIndividualVehicleId(int individualVehicleId, DateTime datatime)
        {
            // The DateTime is formatted with the invariant culture and encoded, so the text sent
            // does not depend on the device's regional settings.
            var mScriptUrlPattern = string.Format("GetOdometerbyIndividualVehicleId?IndividualVehicleId={0}&datetime={1}", individualVehicleId, Uri.EscapeDataString(datatime.ToString(CultureInfo.InvariantCulture)));
            return await DownloadItem<OdometerReading>(mScriptUrlPattern);
        }

        /// <summary>
        /// Updates the odometer by individual vehicle identifier.
        /// </summary>
        /// <param name="odometerReading">The odometer reading.</param>
        /// <returns></returns>
        public async Task<OdometerReading> UpdateOdometerByIndividualVehicleId(OdometerReading odometerReading)
        {
            var mScriptUrlPattern = "UpdateOdometerByIndividualVehicleId";
            // The server returns the stored reading, which the caller receives in place of the one
            // it sent.
            return await UploadItems<OdometerReading, OdometerReading>(odometerReading, mScriptUrlPattern);
        }

        /// <summary>
        /// Downloads the tracked tire photo by tire identifier.
        /// </summary>
        /// <param name="tireId">The tire identifier.</param>
        /// <returns></returns>
        public async Task<byte[]> DownloadTrackedTirePhotoByTireId(int tireId)
        {
            var mScriptUrlPattern = string.Format("GetTirePhoto?tireId={0}", tireId);
            return await DownloadPhoto(mScriptUrlPattern);
        }

        /// <summary>
        /// Uploads the tracked tire photo.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="trackedTireId">The tracked tire identifier.</param>
        /// <returns></returns>
        public async Task<bool> UploadTrackedTirePhotoAsync(Stream stream, int trackedTireId, string photoFileName)
        {
            bool uploadSuccess;

            // A file name routes the call to the multipart photo upload; without one, a form
            // holding only the tyre id goes to the same endpoint.
            if (!string.IsNullOrEmpty(photoFileName))
            {
                string queryPattern = "UploadTrackedTirePhoto";
                var photoUpload = new PhotoUpload()
                    {
                        Stream = stream,
                        PhotoFileName = photoFileName,
                        StreamName = "trackedTireId",
                        Parameter = new System.Collections.Generic.KeyValuePair<string, string> ("trackedTireId", trackedTireId.ToString())
                    };
                    uploadSuccess = await UploadPhoto(photoUpload,queryPattern);
            }
            else
            {
                uploadSuccess = await TrackedTirePhotoUploadIdPhotofileNameEmpty(trackedTireId, photoFileName);
            }

            return uploadSuccess;
        }

        /// <summary>
        /// Posts to the same UploadTrackedTirePhoto action as the photo path but with no file part.
        /// Any failure, whether transport, a non-success status or an unreadable body, is swallowed
        /// and reported as false.
        /// </summary>
        private async Task<bool> TrackedTirePhotoUploadIdPhotofileNameEmpty(int trackedTireId, string photoFileName)
        {

            bool result = false;
            // A client that is not for login, as for the other uploads; the client and the form are
            // disposed together when the call ends.
            using (HttpClient client = httpClient.GetHttpClient(false))
            using (MultipartFormDataContent form = new MultipartFormDataContent())
            {
                try
                {
                    // The form field name is wrapped in quotes so the Content-Disposition header
                    // carries a quoted name, matching what the multipart reader on the server
                    // expects.
                    form.Add(new StringContent(trackedTireId.ToString()), "\"trackedTireId\"");

                    HttpResponseMessage response = await client.PostAsync(clientBaseUrl + "UploadTrackedTirePhoto", form);
                    response.EnsureSuccessStatusCode();
                    // The body must deserialise to a bool; the server's answer, not just the
                    // status code, decides the result.
                    result = await response.Content.ReadAsAsync<bool>();
                }
                catch
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Gets all tracked tire inspection photos.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDownload">The last download.</param>
        /// <returns></returns>
        public async Task<List<TrackedTireInspectionPhoto>> GetAllTrackedTireInspectionPhotos(int fleetId, string lastDownload)
        {
            var mScriptUrlPattern = string.Format("GetAllTrackedTireInspectionPhotosbyFleetId?fleetId={0}&lastDownload={1}", fleetId, lastDownload);
            return await DownloadItems<TrackedTireInspectionPhoto>(mScriptUrlPattern);
        }

        /// <summary>
        /// Gets all tracked tire inspection suggested services.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDownload">The last date modified.</param>
        /// <returns></returns>
        public async Task<List<TrackedTireInspectionSuggestedService>> GetAllTrackedTireInspectionSuggestedServices(int fleetId, string lastDownload)
        {
            var mScriptUrlPattern = string.Format("GetAllTrackedTireInspectionSuggestedServicesbyFleetId?fleetId={0}&lastDownload={1}", fleetId, lastDownload);
            return await DownloadItems<TrackedTireInspectionSuggestedService>(mScriptUrlPattern);
        }

        /// <summary>
        /// Uploads the tracked tire inspection photo.
        /// </summary>
        /// <param name="inspectionPhotoId">The inspection photo identifier.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="fileStream">The file stream.</param>
        /// <returns></returns>
        public async Task<bool> UploadTrackedTireInspectionPhotoAsync(int inspectionPhotoId, string filename, Stream fileStream)
        {
            var queryPattern = "UploadTrackedTireInspectionPhoto";
            var photoUpload = new PhotoUpload()
                {
                    Stream = fileStream,
                    PhotoFileName = filename,
                    StreamName = "TrackedTireInspectionPhoto",
                    Parameter = new System.Collections.Generic.KeyValuePair<string, string>(
                                "TrackedTireInspectionPhotoId", inspectionPhotoId.ToString ())
                };
              
            
                // The inspection photo is linked by the "TrackedTireInspectionPhotoId" form
                // parameter, so that record must already exist on the server.
                return await UploadPhoto(photoUpload,queryPattern);
        }

        /// <summary>
        /// Gets all tracked tire movement histories.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDate">The last date.</param>
        /// <returns></returns>
        public async Task<List<TrackedTireMovementHistory>> GetAllTrackedTireMovementHistoryByFleetId(int fleetId, string lastDate)
        {
            var mScriptUrlPattern = string.Format("GetAllTrackedTireMovementHistoriesByFleetId?fleetId={0}", fleetId);
            // lastDownload is added only when it has a value, so an empty string yields the full
            // history instead of an empty filter.
            if (!string.IsNullOrEmpty(lastDate))
            {
                mScriptUrlPattern += "&lastDownload=" + lastDate;
            }

            return await DownloadItems<TrackedTireMovementHistory>(mScriptUrlPattern);
        }

        /// <summary>
        /// Gets all tracked tire rim inspection mapping histories.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDate">The last date.</param>
        /// <returns></returns>
        public async Task<List<TrackedTireRimInspectionMapping>> GetAllTrackedTireRimInspectionMappingByFleetId(int fleetId, string lastDate)
        {
            var mScriptUrlPattern = string.Format("GetAllTrackedTireRimInspectionMappingsByFleetId?fleetId={0}", fleetId);
            // Same optional filter as the movement history: without a date, all mappings for the
            // fleet are fetched.
            if (!string.IsNullOrEmpty(lastDate))
            {
                mScriptUrlPattern += "&lastDownload=" + lastDate;
            }

            return await DownloadItems<TrackedTireRimInspectionMapping>(mScriptUrlPattern);
        }

        public async Task<List<OdometerReading>> GetAllOdometerReadingsByUserFavourite()
        {
            // No fleet or date is sent; the server scopes the readings to the caller's favourites.
            string mScriptUrlPattern = $"GetAllOdometerReadingsByUserFavourite";
            return await DownloadItems<OdometerReading>(mScriptUrlPattern);
        }
    }
}
