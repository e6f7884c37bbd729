/*
 * Declares string lookup by key, including an overload that takes a fallback for a missing key,
 * and an asynchronous refresh of resource data for a language code.
 */
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IResourceLoader
    {
        string RESOURCE_FAILURE_PREFIX { get; }

        string GetString(string key);

        string GetString(string key, string keyNotFoundValue);

        string GetStringByDeviceCulture(string key);

        Task RefreshResourceData(string languageCode);
    }
}
