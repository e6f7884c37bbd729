/*
 * Maps scrapped-inspection operations onto HTTP calls. Each method builds an endpoint name,
 * sometimes with a query string, and passes it with any payload to a helper inherited from
 * HttpRepositoryBase, then returns that helper's awaited result. The constructor sets
 * clientBaseUrl, the base address the relative endpoint names are appended to. Photos move either
 * as raw streams with a form parameter or as serialized photo records.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Model;


using Belvabex.ToolboxTouch.Domain.Utilities;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;

using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.Http.Repositories
{
    /// <summary>
    /// Inspection endpoints are relative to ".../api/ScrappedInspection/"; deletion is sent through
    /// DownloadItem, which is a GET-style call, not an HTTP DELETE.
    /// </summary>
    public class ScrappedHttpInspectionsRepository : HttpRepositoryBase, IScrappedInspectionsHttpRepository
    {
        public ScrappedHttpInspectionsRepository(IHttpClient httpClient)
            : base(httpClient)
        {
            // The address is fixed when the instance is built, so a later change to
            // ApplicationContext.ApiUrl does not reach an existing repository. An ApiUrl of "host"
            // gives "host/api/ScrappedInspection/".
            clientBaseUrl = string.Format(CultureInfo.InvariantCulture, "{0}/api/ScrappedInspection/", ApplicationContext.ApiUrl);
        }

        public async Task<Result> DeleteScrappedInspectionOnlineAsync(int scrappedInspectionId)
        {
            // The query key is inspectionId, not scrappedInspectionId, so an id of 42 becomes
            // "DeleteScrappedInspection?inspectionId=42".
            string deleteOnlineScrappedInspection = string.Format("DeleteScrappedInspection?inspectionId={0}",
                scrappedInspectionId);
            return await DownloadItem<Result>(deleteOnlineScrappedInspection);
        }

        public async Task<ScrappedInspectionResult> SaveScrappedInspection(ScrappedInspection scrappedInspection)
        {
            string uploadsavedScrappedInspection = "SaveScrappedInspection";
            // The whole inspection is the payload, and the reply is read as
            // ScrappedInspectionResult rather than the plain Result used elsewhere.
            return await UploadItems<ScrappedInspection, ScrappedInspectionResult>(scrappedInspection,
                uploadsavedScrappedInspection);
        }

        /// <summary>
        /// This overload takes the raw photo stream, while the overload taking a
        /// ScrappedInspectionPhoto sends a serialized record to a different endpoint.
        /// </summary>
        public async Task<bool> UploadScrappedInspectionPhoto(Stream stream, int scrappedInspectionId, string photoFileName)
        {
            string upload = "UploadScrappedInspectionPhoto";

            // The id travels as a named form parameter alongside the stream; the stream and file
            // name go into the PhotoUpload as given.
            return await UploadPhoto(new PhotoUpload { Stream = stream, PhotoFileName = photoFileName, StreamName = "ScrappedInspectionId", Parameter = new KeyValuePair<string, string>("scrappedInspectionId", scrappedInspectionId.ToString()) }, upload, null);
        }

        public async Task<byte[]> GetScrappedInspectionPhoto(int scrappedInspectionId)
        {
            // Plain concatenation is enough for an int id; an id of 7 gives
            // "GetScrappedInspectionPhoto?scrappedInspectionId=7", and the photo comes back as raw
            // bytes.
            string queryByUrl = "GetScrappedInspectionPhoto?scrappedInspectionId=" + scrappedInspectionId;
            return await DownloadPhoto(queryByUrl);
        }

        public async Task<Result> UploadScrappedInspectionGroup(ScrappedInspectionGroup scrappedInspectionGroup)
        {
            string upload = "UploadScrappedInspectionGroup";
            // The group goes out as one payload in a single call, not item by item.
            return await UploadItems<ScrappedInspectionGroup, Result>(scrappedInspectionGroup, upload);
        }
        /// <summary>
        /// The overload is chosen by argument type; this one posts the photo record to the
        /// WithCondition endpoint and returns a Result instead of a bool.
        /// </summary>
        public async Task<Result> UploadScrappedInspectionPhoto(ScrappedInspectionPhoto scrappedInspectionPhoto)
        {
            string upload = "UploadScrappedInspectionPhotoWithCondition";
            return await UploadItems<ScrappedInspectionPhoto, Result>(scrappedInspectionPhoto, upload);
        }

        /// <summary>
        /// Callers of this method get a compiler warning because of the Obsolete attribute.
        /// </summary>
        [Obsolete("This functionality will remove after new photo sync implementation")]
        public async Task<bool> UploadScrappedInspectionPhotoAsync(int scrappedInspectionPhotoId, string filename, Stream fileStream)
        {
            string upload = "UploadScrappedInspectionPhotoOnly";

            // Same upload pattern as UploadScrappedInspectionPhoto, but keyed by the photo id
            // under "ScrappedInspectionPhotoId".
            return await UploadPhoto(new PhotoUpload { Stream = fileStream, PhotoFileName = filename, StreamName = "ScrappedInspectionPhoto", Parameter = new KeyValuePair<string, string>("ScrappedInspectionPhotoId", scrappedInspectionPhotoId.ToString()) }, upload, null);
        }

        public async Task<RFIDResult> GetTireDetailByRFIDAsync(string rfidHex)
        {
            string queryByUrl = "GetTireDetailsByRFID";
            Dictionary<String, String> param = new Dictionary<string, string>();
            param.Add("rfidHex", rfidHex);
            // FormUrlEncodedContent escapes the hex value, e.g. {rfidHex: "A1 B2"} yields
            // "rfidHex=A1+B2", so the tag is URL-safe unlike the concatenated queries elsewhere.
            var result = queryByUrl + "?" + await new FormUrlEncodedContent(param).ReadAsStringAsync(); ;
            // The encoded query is fetched with a GET-style download and the reply is read as an
            // RFIDResult.
            return await DownloadItem<RFIDResult>(result);
        }
    }
}
