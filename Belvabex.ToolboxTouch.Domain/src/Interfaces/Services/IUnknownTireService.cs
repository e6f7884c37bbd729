/*
 * Declares two awaitable members: one returns a TrackedTire for a fleet id, vehicle and wheel
 * position, the other takes only a Vehicle and returns nothing.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IUnknownTireService
    {
        Task<TrackedTire> GenerateUnknownTire(int fleetId, Vehicle vehicle, string wheelPosition);
        Task MountUnknownTiresOnVehicle(Vehicle vehicle);
    }
}
