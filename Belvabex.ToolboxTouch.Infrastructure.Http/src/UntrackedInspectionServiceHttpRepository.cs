using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Utilities;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.Http.Repositories
{
    [ExcludeFromCodeCoverage]
    public class UntrackedInspectionServiceHttpRepository : HttpRepositoryBase, IUntrackedInspectionServiceHttpRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UntrackedInspectionServiceHttpRepository"/> class.
        /// </summary>
        /// <param name="httpClient">The HTTP client.</param>
        public UntrackedInspectionServiceHttpRepository(IHttpClient httpClient)
            : base(httpClient)
        {
            // InvariantCulture keeps the composed base URL independent of the device's culture
            // settings.
            clientBaseUrl = string.Format(
            CultureInfo.InvariantCulture,
                "{0}/api/UntrackedInspection/",
                ApplicationContext.ApiUrl);
        }


        /// <summary>
        /// Gets all inspections by specified vehicle and filter time.
        /// </summary>
        /// <param name="vehicleId">The vehicle identifier.</param>
        /// <param name="lastDownload">The last download.</param>
        /// <returns></returns>
        public async Task<List<UntrackedInspection>> GetUntrackedInspectionsByVehicleId(int vehicleId, string lastDownload)
        {
            // An empty lastDownload becomes null, which string.Format writes as nothing, so the
            // request carries "lastDownload=" with no value.
            string queryPattern = string.Format("GetInspections?vehicleId={0}&lastDownload={1}", vehicleId, !string.IsNullOrEmpty(lastDownload) ? lastDownload : null);
            return await DownloadItems<UntrackedInspection>(queryPattern);
        }

        /// <summary>
        /// Gets all inspection deatil suggested service by specified fleet and filter time.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="lastDownload">The last download.</param>
        /// <returns></returns>
        public async Task<List<UntrackedInspectionDetailSuggestedServices>> GetUntrackedInspectionDetailSuggestedServices(int fleetId, string lastDownload)
        {
            // Same null-for-empty rule as the vehicle query, so an empty date and a null date send
            // the same request.
            string queryPattern = string.Format("GetInspectionsDetailSuggestedServicesByFleetId?FleetId={0}&lastDownload={1}", fleetId, !string.IsNullOrEmpty(lastDownload) ? lastDownload : null);
            return await DownloadItems<UntrackedInspectionDetailSuggestedServices>(queryPattern);
        }

        /// <summary>
        /// Gets all untracked inspection infos.
        /// </summary>
        /// <returns></returns>
        public async Task<List<UntrackedInspectionInfo>> GetAllInspectionsInfos()
        {
            string queryPattern = "GetAllUntrackedInspectionInfos";
            return await DownloadItems<UntrackedInspectionInfo>(queryPattern);
        }

        /// <summary>
        /// Gets untracked inspection infos by fleet identifier.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <returns></returns>
        public async Task<List<UntrackedInspectionInfo>> GetUntrackedInspectionInfosByFleetId(int fleetId)
        {
            var mScriptUrlPattern = string.Format("GetUntrackedInspectionInfoByFleetId?FleetId={0}", fleetId);
            return await DownloadItems<UntrackedInspectionInfo>(mScriptUrlPattern);
        }

        /// <summary>
        /// Uploads the untracked inspection photo.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="inspectionId">The inspection detail unique identifier.</param>
        /// <param name="photoFileName">The photo filename.</param>
        /// <returns></returns>
        public async Task<bool> UploadUntrackedInspectionPhoto(Stream stream, string inspectionId, string photoFileName)
        {
            var queryPattern = "UploadInspectionDetailPhoto";
            // The photo is keyed by the detail's unique id string rather than a numeric id, so it
            // can be uploaded before a server id is known.
            var photoUpload = new PhotoUpload()
                {
                    Stream = stream,
                    PhotoFileName = photoFileName,
                    StreamName = "UntrackedInspectionDetailPhoto",

                    Parameter = new System.Collections.Generic.KeyValuePair<string, string>(
                                 "UntrackedInspectionDetailUniqueId", inspectionId)
                };


            return await UploadPhoto(photoUpload,queryPattern);
        }

        /// <summary>
        /// Gets the untracked inspection detail photo.
        /// </summary>
        /// <param name="untrackedInspectionDetailid">The untracked inspection detailid.</param>
        /// <returns></returns>
        public async Task<byte[]> GetUntrackedInspectionDetailPhoto(int untrackedInspectionDetailid)
        {
            // The id is appended with string concatenation, which formats the int in the current
            // culture.
            var queryPattern = "GetInspectionDetailPhoto?untrackedInspectionDetailId=" + untrackedInspectionDetailid;
            return await DownloadPhoto(queryPattern);
        }

        /// <summary>
        /// Uploads the inspection.
        /// </summary>
        /// <param name="untrackedInspectionUpload">The untracked inspection upload.</param>
        /// <returns></returns>
        public async Task<UntrackedInspectionResult> UploadInspection(UntrackedInspectionUpload untrackedInspectionUpload)
        {
            string queryPattern = "UploadInspection";
            return await UploadItems<UntrackedInspectionUpload, UntrackedInspectionResult>(untrackedInspectionUpload, queryPattern);
        }


    }
}
