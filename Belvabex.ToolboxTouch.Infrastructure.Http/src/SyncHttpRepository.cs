 /*
  * Sends sync uploads to the Sync API route and fetches their outcome. The constructor sets
  * clientBaseUrl to the configured API URL plus "/api/Sync/", and Initialize and UploadJson append
  * their endpoint names to it. Initialize posts a sync log with its data stream, and
  * UpSyncResponse later fetches that log's result by its Id. UploadJson is the shared multipart
  * upload behind the obsolete UploadUnsyncData. Initialize and UpSyncResponse turn connectivity
  * failures into NoInternetConnectionException, while UploadJson reports any failure only as an
  * empty string.
  */
 using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.Http.Repositories
{
    public class SyncHttpRepository : HttpRepositoryBase, ISyncHttpRepository
    {
        public SyncHttpRepository(IHttpClient httpClient)
            : base(httpClient)
        {
            // An ApiUrl of X yields X/api/Sync/, and the trailing slash lets endpoint names be
            // appended with no separator.
            clientBaseUrl = string.Format(
                CultureInfo.InvariantCulture,
                "{0}/api/Sync/",
                Domain.Utilities.ApplicationContext.ApiUrl);
        }

        /// <summary>
        /// Sends the serialized log as a form field, as a request header, and with the stream as a
        /// file part named after upSyncLog.FileName. Returns the server's log on success. On any
        /// other failure, including a non-success status, it returns the log it was given, so the
        /// result alone does not show whether the server accepted it.
        /// </summary>
        public async Task<UpSyncLog> Initialize(UpSyncLog upSyncLog, System.IO.Stream stream)
        {
            UpSyncLog result = null;

            using (var client = httpClient.GetHttpClient(false))
            {
                using (var content = new MultipartFormDataContent())
                {
                    try
                    {
                        var obj = JsonConvert.SerializeObject(upSyncLog);
                        // The part name is quoted by hand, and a null serialization result is sent
                        // as an empty string.
                        content.Add(new StringContent(obj ?? ""), "\"UpSyncLog\"");

                        var streamContent = new StreamContent(stream);
                        if (streamContent.Headers.ContentType == null)
                        {
                            streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        }
                        content.Add(streamContent, "upSyncLog", "\"" + upSyncLog.FileName + "\"");
                        client.DefaultRequestHeaders.Add("UpSyncLog", obj);

                        // The base URL already ends in a slash, so the path is appended without a
                        // leading slash.
                        var returnValue = await client.PostAsync(clientBaseUrl + "Initialize", content);
                        // A non-success status throws here and reaches the general catch, which
                        // returns the input log.
                        returnValue.EnsureSuccessStatusCode();
                        result = await returnValue.Content.ReadAsAsync<UpSyncLog>();
                    }
                    catch (Exception ex) when (ex.IsExceptionRelatedToNoInternet())
                    {
                        // An exception thrown inside a catch clause is not caught by the sibling
                        // catch below, so it reaches the caller.
                        throw new NoInternetConnectionException();
                    }
                    catch(Exception)
                    {
                        result = upSyncLog;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Marked Obsolete, so the compiler warns at each use. It wraps the stream as a part named
        /// SyncData and returns UploadJson's text, or an empty string on failure.
        /// </summary>
        [Obsolete]
        public async Task<string> UploadUnsyncData(System.IO.Stream stream, string fileName)
        {
            string apiPath = "UploadSyncJson";
            var fileUpload = new FileUpload()
            {
                Stream = stream,
                StreamName = "SyncData",
                FileName = fileName
            };
            return await UploadJson(fileUpload, apiPath);
        }

        public async Task<UpSyncLog> UpSyncResponse(UpSyncLog upSyncLog)
        {
            try
            {
                // With an Id of 7 the path is Result?requesId=7, with the query key spelled as
                // written.
                var apiPath = string.Format("Result?requesId={0}", upSyncLog.Id);
                return await DownloadItem<UpSyncLog>(apiPath);                
            }
            catch (Exception ex) when (ex.IsExceptionRelatedToNoInternet())
            {
                throw new NoInternetConnectionException();
            }
            catch (Exception ex)
            {
                // Failures not tied to connectivity propagate to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// Builds a multipart form from the optional extra fields, the upload's single Parameter
        /// field and the stream part. It posts the form to the given path and returns the response
        /// body as text. Null values become empty strings, and a null StreamName gives an empty
        /// part name. Every exception, connectivity included, is swallowed and yields an empty
        /// string, which looks the same as an empty body.
        /// </summary>
        protected async Task<string> UploadJson(FileUpload fileUpload, string apiPath, Dictionary<string, string> paramters = null)
        {
            var result = string.Empty;

            using (var client = httpClient.GetHttpClient(false))
            {
                using (var content = new MultipartFormDataContent())
                {
                    try
                    {
                        if (paramters != null && paramters.Any())
                        {
                            foreach (var param in paramters)
                            {
                                content.Add(new StringContent(param.Value ?? ""), "\"" + param.Key + "\"");
                            }
                        }

                        content.Add(new StringContent(fileUpload.Parameter.Value ?? ""), "\"" + fileUpload.Parameter.Key + "\"");

                        var streamContent = new StreamContent(fileUpload.Stream);
                        if (streamContent.Headers.ContentType == null)
                        {
                            streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        }
                        content.Add(streamContent,
                            fileUpload.StreamName ?? "",
                            "\"" + fileUpload.FileName + "\"");

                        var returnValue = await client.PostAsync(clientBaseUrl + apiPath, content);

                        returnValue.EnsureSuccessStatusCode();

                        result = await returnValue.Content.ReadAsStringAsync();
                    }
                    catch (Exception)
                    { }
                }
            }

            return result;
        }
    }
}
