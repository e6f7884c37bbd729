/*
 * Asynchronously opens a map at a latitude and longitude.
 */
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.Providers.Contracts
{
    public interface IMapProvider
    {
        Task OpenMap(double latitude, double longitude);
    }
}
