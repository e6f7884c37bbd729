/*
 * Declares an async session store keyed by string, with typed get and set, single-key and full
 * removal.
 */
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface ISessionService
    {
        Task<T> Get<T>(string key);
        Task Set<T>(string key, T value);
        Task Remove(string key);
        Task RemoveAll();
        bool ContainsKey<T>(string key);
        bool Contains(string key);
    }
}
