/*
 * Declares reading the last known location as a Coordinate and measuring the distance between two
 * coordinates as a double.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Providers
{
    public interface IGeolocationProvider
    {
        Task<Coordinate> GetLastKnownLocation();
        double DistanceBetween(Coordinate coordinate1, Coordinate coordinate2);
    }
}
