/*
 * Implements the map contract by wrapping the coordinates in a Xamarin.Essentials Location and
 * awaiting Map.OpenAsync to show them.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Providers.Contracts;
using Xamarin.Essentials;

namespace Belvabex.ToolboxTouch.App.Core.Providers.XamarinEssentials
{
    public class XamarinEssentialsMapProvider : IMapProvider
    {
        public async Task OpenMap(double latitude, double longitude)
        {
            await Map.OpenAsync(new Location(latitude, longitude));
        }
    }
}
