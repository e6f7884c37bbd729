/*
 * Contract for deleting a given vehicle asynchronously, with no result returned.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services.Vehicles;
using Model;

using System.Threading.Tasks;

public interface IVehicleDeletionService
{
    Task DeleteVehicle(Vehicle vehicle);
}
