/*
 * Reads and writes localized ResourceData rows through the inherited SqlConnection, picking a
 * language's rows by a substring match on CultureCode. GetResourceDataWithDefaultLanguageCodeAsync
 * builds a full set for a language by adding en-US rows to fill gaps, and GetResourceValueAsync
 * resolves one key for a culture, trying the full culture name before the two-letter language
 * name.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Comparer;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public class ResourceSqlLiteRepository : BaseSqlLiteRepository, IResourceSqlLiteRepository
    {
        public async Task<int> DeleteResourceDataAsync(string languageCode)
        {
            // Contains is a substring test, so "en" removes rows for en-US, en-GB and any other
            // code that includes it; the result is the count DeleteAsync reports.
            return await SqlConnection.Table<ResourceData>().DeleteAsync(x => x.CultureCode.Contains(languageCode));
        }
        public async Task<List<ResourceData>> GetResourceDataAsync(string languageCode)
        {
            return await SqlConnection.Table<ResourceData>().Where(x => x.CultureCode.Contains(languageCode)).ToListAsync();
        }

        public async Task<List<ResourceData>> GetResourceDataWithDefaultLanguageCodeAsync(string languageCode)
        {
            var defaultResourceData = await SqlConnection.Table<ResourceData>().Where(x => x.CultureCode.Contains("en-US")).ToListAsync();

            // For en-US the default rows are already the answer, so the second query is skipped.
            if (languageCode == "en-US")
            {
                return defaultResourceData;
            }

            var deviceData = await SqlConnection.Table<ResourceData>().Where(x => x.CultureCode.Contains(languageCode)).ToListAsync();

            if (deviceData.Any())
            {
                // Except keeps the en-US rows that ResourceKeyEqualityComparer finds absent from
                // deviceData, so rows the language already has stay in the language's version;
                // Except also drops repeats within the default rows.
                var deviceDataOnlyConstraints = defaultResourceData.Except(deviceData, new ResourceKeyEqualityComparer());
                deviceData.AddRange(deviceDataOnlyConstraints);

                return deviceData;
            }
            else
            {
                // A language with no rows of its own falls back to the en-US set alone.
                return defaultResourceData;
            }
        }

        public async Task<int> InsertAllResourceDataAsync(IEnumerable<ResourceData> resourceData)
        {
           return await SqlConnection.InsertAllAsync(resourceData);
        }

        public async Task InsertOrReplaceAllAsync(IEnumerable<ResourceData> resourceDatas)
        {
            await SqlConnection.InsertOrReplaceAllAsync(resourceDatas);
        }

        public async Task<string> GetResourceValueAsync(string key, CultureInfo currentCulture)
        {
            var resourceDatas = await SqlConnection.Table<ResourceData>().Where(x => x.ResourceKey.Equals(key)).ToListAsync();

            // CultureCode is trimmed before comparing, so stored padding does not stop a match;
            // first pass wants the full name, e.g. "de-DE".
            var foundResourceData = resourceDatas?.Select(c => new { resourceValue = c.ResourceValue, cultureCode = c.CultureCode.Trim() })
                                                  .FirstOrDefault(x => x.cultureCode.Equals(currentCulture.Name))
                                                  ?.resourceValue;

            if (string.IsNullOrEmpty(foundResourceData))
            {
                // Second pass wants the two-letter name, e.g. "de" for de-DE; if neither pass
                // matches, null is returned.
                foundResourceData = resourceDatas?.Select(c => new { resourceValue = c.ResourceValue, cultureCode = c.CultureCode.Trim() })
                                                     .FirstOrDefault(x => x.cultureCode.Equals(currentCulture.TwoLetterISOLanguageName))
                                                     ?.resourceValue;
            }

            return foundResourceData;
        }
    }
}
