/*
 * Adds bulk population to the single-vehicle populator, turning a set of vehicles for one fleet id
 * into a list.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services.Vehicles;

using Model;
using System.Collections.Generic;
using System.Threading.Tasks;

public interface IVehiclePopulatorService : IVehiclePopulator
{
    Task<List<Vehicle>> PopulateVehicles(IEnumerable<Vehicle> vehicles, int fleetId);
}
