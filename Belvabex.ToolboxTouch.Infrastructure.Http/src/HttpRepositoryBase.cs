/*
 * Base class for repositories that call a remote HTTP API and turn the replies into domain values.
 * Each request builds its URL by joining clientBaseUrl and the given path, and gets a client from
 * the injected IHttpClient wrapper. Most methods skip the network when clientBaseUrl is empty and
 * return an empty list, default or null instead. GET helpers retry failed calls with Polly, and
 * POST helpers send JSON or multipart bodies. Replies are checked for 401 before the general
 * status check so callers get UnauthorizedAccessException.
 */
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.Http.Repositories
{
    public abstract class HttpRepositoryBase
    {
        #region variables

        /// <summary>
        /// Wrapper that supplies the HttpClient for each request; methods hold the result in a
        /// local that shadows this field, so the field is reached as this.httpClient.
        /// </summary>
        protected readonly IHttpClient httpClient;

        /// <summary>
        /// Not assigned in this class; when null or empty, every method except UploadPhoto returns
        /// early without sending a request.
        /// </summary>
        protected string clientBaseUrl;

        #endregion

        protected HttpRepositoryBase(IHttpClient client)
        {
            httpClient = client;
        }

        protected async Task<Result> UploadItems<T>(T customObject, string apiPath)
        {
            return await PostAsync<T, Result>(customObject, apiPath);
        }
        protected async Task<T1> UploadItems<T, T1>(T customObject, string apiPath) 
        {
            return await PostAsync<T, T1>(customObject, apiPath);
        }
        /// <summary>
        /// When lastDownloadDate is null or empty, no LastDownload header is added and the request
        /// is a plain GET.
        /// </summary>
        protected async Task<List<T>> DownloadItems<T>(string apiPath, string lastDownloadDate = null)
        {
            if (string.IsNullOrEmpty(clientBaseUrl))
            {
                return new List<T>();
            }

            var httpClient = this.httpClient.GetHttpClient();

            if(!string.IsNullOrEmpty(lastDownloadDate))
            {
                httpClient.DefaultRequestHeaders.Add("LastDownload", lastDownloadDate);
            }
            
            return await this.DownloadItems<T>(apiPath, httpClient);
        }

        /// <summary>
        /// Passing null for headers throws when Count is read; an empty dictionary sends no extra
        /// headers.
        /// </summary>
        protected async Task<List<T>> DownloadItemsWithHeaders<T>(string apiPath, Dictionary<string, string> headers)
        {
            if (string.IsNullOrEmpty(clientBaseUrl))
            {
                return new List<T>();
            }

            var httpClient = this.httpClient.GetHttpClient();

            if(headers.Count > 0)
            {
                foreach (var item in headers)
                {
                    httpClient.DefaultRequestHeaders.Add(item.Key, item.Value);    
                }
            }
            
            return await this.DownloadItems<T>(apiPath, httpClient);
        }

        protected async Task<T> DownloadItemWithHeaders<T>(string apiPath, Dictionary<string, string> headers)
        {
            if (string.IsNullOrEmpty(clientBaseUrl))
            {
                return default(T);
            }

            var httpClient = this.httpClient.GetHttpClient();

            if(headers.Count > 0)
            {
                foreach (var item in headers)
                {
                    httpClient.DefaultRequestHeaders.Add(item.Key, item.Value);    
                }
            }
            
            return await this.DownloadItem<T>(apiPath, httpClient);
        }
        
        /// <summary>
        /// Parameters are form-encoded into a query string, e.g. {"id":"5","q":"a b"} on "/items"
        /// gives "/items?id=5&amp;q=a+b"; an empty dictionary leaves a trailing "?". apiPath should
        /// not already hold a query.
        /// </summary>
        protected async Task<T> DownloadItemWithParams<T>(string apiPath, Dictionary<string, string> parameters)
        {
            if (string.IsNullOrEmpty(clientBaseUrl))
            {
                return default(T);
            }

            var httpClient = this.httpClient.GetHttpClient();
            
            var formEncoded = await new FormUrlEncodedContent(parameters).ReadAsStringAsync();

            apiPath += "?" + formEncoded;
            
            return await this.DownloadItem<T>(apiPath, httpClient);
        }

        protected async Task<T> DownloadItem<T>(string apiPath)
        {
            if (string.IsNullOrEmpty(clientBaseUrl))
            {
                return default(T);
            }

            var httpClient = this.httpClient.GetHttpClient();

            // Plain concatenation, so apiPath must start with any needed "/" separator.
            var url = clientBaseUrl + apiPath;


            // Retries only when GetAsync throws, up to 5 more times, 2 seconds apart, so at most 6
            // attempts and about 10 seconds of waiting; error status codes come back as a response
            // and are not retried.
            var policy =
                Policy.Handle<Exception>()
                    .WaitAndRetryAsync(5, retryAttemp => TimeSpan.FromSeconds(2));



            var response = await policy.ExecuteAsync(async () =>
            {
                return await httpClient.GetAsync(url);
            });


            // Checked before EnsureSuccessStatusCode so a 401 surfaces as
            // UnauthorizedAccessException and not as HttpRequestException.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException();
            }

            response.EnsureSuccessStatusCode();

            T result;
            // Strings are read as raw text, so a plain-text body is returned as is and not parsed
            // with the content formatters.
            if(typeof(T) == typeof(string))
            {
                var val = await response.Content.ReadAsStringAsync();
                result = GetValue<T>(val);
            }
            else
            {
                result = await response.Content.ReadAsAsync<T>();
            }


            return result;
        }

        /// <summary>
        /// Converts the raw body to T; DownloadItem calls it only when T is string, so the text
        /// comes back unchanged.
        /// </summary>
        private T GetValue<T>(string name)
        {
            return (T)Convert.ChangeType(name, typeof(T));
        }

        /// <summary>
        /// Makes no retry and no 401 check: any status other than 200 yields null. The client is
        /// disposed when the call ends.
        /// </summary>
        protected async Task<byte[]> DownloadPhoto(string apiPath)
        {
            if (string.IsNullOrEmpty(clientBaseUrl))
            {
                return null;
            }

            using (var httpClient = this.httpClient.GetHttpClient())
            {
                var url = clientBaseUrl + apiPath;

                var response = await httpClient.GetAsync(url);
                    
                if(response.StatusCode == HttpStatusCode.OK)                
                {
                    var imageBytes = await response.Content.ReadAsByteArrayAsync();
                    return imageBytes;
                }
                return null;
            }
        }

        /// <summary>
        /// Credentials go in request headers, not in the body, and are percent-escaped first, e.g.
        /// "a b&amp;c" becomes "a%20b%26c"; a null userName or password makes EscapeDataString
        /// throw. isFirstLogin is handed to the client wrapper.
        /// </summary>
        protected async Task<T> DownloadItemsWithLogin<T>(string apiPath, string userName,
            string password,
            bool isFirstLogin = true)
        {
            if (string.IsNullOrEmpty(clientBaseUrl))
            {
                return default(T);
            }

            var httpClient = this.httpClient.GetHttpClient(isFirstLogin);

            httpClient.DefaultRequestHeaders.Add("userName", Uri.EscapeDataString(userName));
            httpClient.DefaultRequestHeaders.Add("password", Uri.EscapeDataString(password));

            var url = clientBaseUrl + apiPath;

            // The POST has no body; the server reads the login from the headers.
            var response = await httpClient.PostAsync(url, null);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException();
            }

            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsAsync<T>();
        }

        /// <summary>
        /// Returns true only for a 200 reply; any other status gives false without throwing. There
        /// is no clientBaseUrl check, so an empty base leaves apiPath as the whole URL.
        /// </summary>
        protected async Task<bool> UploadPhoto(PhotoUpload photoUpload, string apiPath, Dictionary<string, string> paramters = null)
        {
            bool result = false;
            using (var httpClient = this.httpClient.GetHttpClient())
            {
                using (var content = new MultipartFormDataContent())
                {
                    try
                    {
                        if (paramters != null && paramters.Any())
                        {
                            // Each parameter is sent twice, as a request header and as a quoted
                            // form field; a null value becomes an empty field.
                            foreach (var param in paramters)
                            {
                                httpClient.DefaultRequestHeaders.Add(param.Key, param.Value);
                                content.Add(new StringContent(param.Value ?? ""), "\"" + param.Key + "\"");
                            }
                        }

                        content.Add(new StringContent(photoUpload.Parameter.Value ?? ""), "\"" + photoUpload.Parameter.Key + "\"");
                        var streamContent = new StreamContent(photoUpload.Stream);
                        // A new StreamContent has no content type yet, so the photo part is
                        // labelled image/jpeg unless one was set.
                        if (streamContent.Headers.ContentType == null)
                        {
                            streamContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                        }
                        // Without a stream name the part gets a hand-built form-data disposition
                        // carrying only the file name; otherwise the name and file name go through
                        // the multipart Add overload.
                        if (string.IsNullOrWhiteSpace(photoUpload.StreamName))
                        {
                            streamContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { FileName = "\"" + photoUpload.PhotoFileName + "\"" };
                            content.Add(streamContent);
                        }
                        else
                        {
                            content.Add(streamContent, photoUpload.StreamName, "\"" + photoUpload.PhotoFileName + "\"");
                        }
                        httpClient.DefaultRequestHeaders.Add(photoUpload.Parameter.Key, photoUpload.Parameter.Value);
                        var url = clientBaseUrl + apiPath;

                        result = (await httpClient.PostAsync(url, content)).StatusCode == HttpStatusCode.OK;
                    }
                    catch (Exception e) when (e.IsExceptionRelatedToNoInternet())
                    {
                        throw new NoInternetConnectionException();
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }

            return result;
        }

        #region private

        /// <summary>
        /// Shared by both UploadItems overloads. Serialization runs on a separate task so a large
        /// object does not block the calling thread.
        /// </summary>
        private async Task<T1> PostAsync<T, T1>(T customObject, string apiPath)
        {
            if (string.IsNullOrEmpty(clientBaseUrl))
            {
                return default(T1);
            }

            var httpClient = this.httpClient.GetHttpClient();

            var content = new StringContent(await Task.Factory.StartNew(() =>
            {
                return JsonConvert.SerializeObject(customObject);
            }), Encoding.UTF8, "application/json");

            var url = clientBaseUrl + apiPath;

            var response = await httpClient.PostAsync(url, content);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException();
            }

            // Only 200 counts as success here; any other code, including other 2xx codes, raises
            // HttpRequestException after the 401 case is handled.
            if(response.StatusCode != HttpStatusCode.OK)
            {
                throw new HttpRequestException();
            }

            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsAsync<T1>();
        }

        /// <summary>
        /// Used by the public list downloads once they have put their headers on the client. Uses
        /// the same retry policy as DownloadItem.
        /// </summary>
        private async Task<List<T>> DownloadItems<T>(string apiPath, HttpClient httpClient)
        {
            var url = clientBaseUrl + apiPath;
            

            var policy =
                Policy.Handle<Exception>()
                    .WaitAndRetryAsync(5, retryAttemp => TimeSpan.FromSeconds(2));
            
            var response = await policy.ExecuteAsync(async () =>
            {
                return await httpClient.GetAsync(url);
            });

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException();
            }

            response.EnsureSuccessStatusCode();

            var result = await response.Content.ReadAsAsync<List<T>>();

            // A null or empty body both give a new empty list, so callers never receive null.
            return result != null && result.Any() ? result : new List<T>();
        }

        /// <summary>
        /// Unlike the public DownloadItem, this always deserializes with ReadAsAsync, so string
        /// results are not read as raw text.
        /// </summary>
        private async Task<T> DownloadItem<T>(string apiPath, HttpClient httpClient)
        {
            var url = clientBaseUrl + apiPath;

            var policy =
                Policy.Handle<Exception>()
                    .WaitAndRetryAsync(5, retryAttemp => TimeSpan.FromSeconds(2));

            var response = await policy.ExecuteAsync(async () =>
            {
                return await httpClient.GetAsync(url);
            });


            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException();
            }

            response.EnsureSuccessStatusCode();

            var result = await response.Content.ReadAsAsync<T>();

            return result;
        }

        #endregion
    }
}
