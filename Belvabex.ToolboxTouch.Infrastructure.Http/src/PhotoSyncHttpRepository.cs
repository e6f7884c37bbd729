/*
 * Uploads one photo and its log record to the PhotoSync API as multipart form data, and returns
 * the server's resulting log record. The record is serialized to JSON once and sent both as a form
 * part and as a request header, alongside the image stream.
 */
using System;
using System.Globalization;


using System.IO;

using System.Net.Http;
using System.Net.Http.Headers;


using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Utilities;

using Belvabex.ToolboxTouch.Infrastructure.Http.Client;
using Newtonsoft.Json;

namespace Belvabex.ToolboxTouch.Infrastructure.Http.Repositories
{
    public class PhotoSyncHttpRepository : HttpRepositoryBase, IPhotoSyncHttpRepository
    {
        public PhotoSyncHttpRepository(IHttpClient httpClient)
            : base(httpClient)
        {
            clientBaseUrl = string.Format(CultureInfo.InvariantCulture, "{0}/api/PhotoSync", ApplicationContext.ApiUrl);
        }

        /// <summary>
        /// Returns the PhotoUploadLog read from the server's reply on success. A connectivity
        /// failure surfaces as NoInternetConnectionException. Any other failure, including a
        /// non-success status or an unreadable reply, returns the input record as it was passed in.
        /// </summary>
        public async Task<PhotoUploadLog> PhotoSync(PhotoUploadLog unSyncPhoto, Stream stream)
        {
            PhotoUploadLog photoUploadResult = null;
            using (var client = httpClient.GetHttpClient(false))
            {
                using (var content = new MultipartFormDataContent())
                {
                    try
                    {
                        var photoUploadInfo = JsonConvert.SerializeObject(unSyncPhoto);

                        content.Add(new StringContent(photoUploadInfo ?? ""), "\"PhotoUploadLog\"");
                        var photoFile = new StreamContent(stream);
                        // A StreamContent built from a bare stream has no content type of its own,
                        // so the part is labelled image/jpeg.
                        if (photoFile.Headers.ContentType == null)
                            photoFile.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                        // The part name is photoupload, and the file name is wrapped in quotes for
                        // the Content-Disposition header.
                        content.Add(photoFile, "photoupload", "\"" + unSyncPhoto.FileName + "\"");
                        client.DefaultRequestHeaders.Add("PhotoUploadLog", photoUploadInfo);

                        var requestResult = await client.PostAsync(clientBaseUrl + "/PhotoUploadSync", content);
                        // EnsureSuccessStatusCode throws on any non-2xx reply, and the general
                        // catch below turns that into returning unSyncPhoto.
                        requestResult.EnsureSuccessStatusCode();
                        photoUploadResult = await requestResult.Content.ReadAsAsync<PhotoUploadLog>();
                    }
                    catch (Exception ex) when (ex.IsExceptionRelatedToNoInternet())
                    {

                        // Only exceptions accepted by the IsExceptionRelatedToNoInternet filter
                        // propagate to the caller, as this exception type.
                        throw new NoInternetConnectionException();
                    }
                    catch (Exception)
                    {
                        photoUploadResult = unSyncPhoto;
                    }
                }

            }

            return photoUploadResult;
        }

    }
}
