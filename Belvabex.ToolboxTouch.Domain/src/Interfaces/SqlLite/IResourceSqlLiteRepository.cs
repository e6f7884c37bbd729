/*
 * Declares an asynchronous contract for ResourceData entries grouped by language code. It covers
 * per-language reads, a per-language delete, bulk insert and insert-or-replace. Every member
 * returns a Task.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface IResourceSqlLiteRepository
    {
        Task<List<ResourceData>> GetResourceDataWithDefaultLanguageCodeAsync(string languageCode);

        Task<List<ResourceData>> GetResourceDataAsync(string languageCode);

        Task<int> DeleteResourceDataAsync(string languageCode);

        Task<int> InsertAllResourceDataAsync(IEnumerable<ResourceData> resourceData);

        Task InsertOrReplaceAllAsync(IEnumerable<ResourceData> resourceDatas);

        /// <summary>
        /// Unlike the other lookups here, this one takes a full CultureInfo together with a key,
        /// instead of a language code string.
        /// </summary>
        Task<string> GetResourceValueAsync(string key, CultureInfo currentCulture);
    }
}
