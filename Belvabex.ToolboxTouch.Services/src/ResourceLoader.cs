/*
 * Looks up localized strings by key from resource rows loaded from SQLite and cached in a static
 * list. GetString uses the current user's language code, or "en-US" when there is no user or code.
 * It reloads the cache when the cache is empty or its first row's culture does not contain that
 * code, then matches the key case-insensitively. The public synchronous methods block on
 * Task.Run(...).Result over the async lookups. Any failure, a missing key included, returns the
 * caller's fallback text, or the key prefixed with "&-".
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using System;
using System.Linq;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Services
{
    public class ResourceLoader : IResourceLoader
    {

        private readonly IAccountService accountService;
        private readonly IResourceSqlLiteRepository resourceSqlLiteRepository;

        /// <summary>
        /// Static, so every ResourceLoader shares one cache and one loaded language. A refresh
        /// through any instance changes what all the others read.
        /// </summary>
        private static List<ResourceData> _resourceData;

        public string RESOURCE_FAILURE_PREFIX
        {
            get
            {
                return "&-";
            }
        }

        public ResourceLoader(IAccountService accountService, IResourceSqlLiteRepository resourceSqlLiteRepository)
        {
            this.accountService = accountService;
            this.resourceSqlLiteRepository = resourceSqlLiteRepository;
        }

        public string GetString(string key)
        {
            return GetString(key, null);
        }

        public string GetString(string key, string keyNotFoundValue)
        {
            // A null or empty key returns null directly; the fallback value is not used here.
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            var languageCode = accountService.CurrentUser?.LanguageCode ?? "en-US";

            return Task.Run(() => GetString(key, languageCode, keyNotFoundValue)).Result;
        }

        public string GetStringByDeviceCulture(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            return Task.Run(() => GetDeviceCultureString(key)).Result;
        }

        public async Task RefreshResourceData(string languageCode)
        {
            _resourceData = await resourceSqlLiteRepository.GetResourceDataWithDefaultLanguageCodeAsync(languageCode);
        }

        async Task<string> GetString(string key, string languageCode, string keyNotFoundValue)
        {
            try
            {
                // Only the first row's CultureCode is checked, and only by substring. For example,
                // cached "en-US" rows satisfy a request for "en" without a reload.
                if (_resourceData == null || !_resourceData.Any() || !_resourceData[0].CultureCode.Contains(languageCode))
                {
                    await RefreshResourceData(languageCode);
                }
                //We cant depend on CurrentAppUser in ResoureLoader because the Notification Messages may have different culture and this may replace the culture back to anon.
                var message = _resourceData.FirstOrDefault(x => x.ResourceKey.ToUpper() == key.ToUpper());
                // A key that is not found makes message null. This line then throws, and the catch
                // turns that into the fallback.
                return message.ResourceValue;
            }
            catch (Exception)
            {
                // An empty fallback counts as none. A missing key "Save" with no fallback yields
                // "&-Save".
                if (!string.IsNullOrEmpty(keyNotFoundValue))
                {
                    return keyNotFoundValue;
                }
                else
                {
                    return RESOURCE_FAILURE_PREFIX + key;
                }
            }
        }

        async Task<string> GetDeviceCultureString(string key)
        {
            var value = await resourceSqlLiteRepository.GetResourceValueAsync(key, System.Globalization.CultureInfo.CurrentCulture);
            // If the device culture has no value, the lookup falls back to GetString, which uses
            // the user's language and blocks on its own Task.Run.
            return value ?? GetString(key);
        }
    }
}
