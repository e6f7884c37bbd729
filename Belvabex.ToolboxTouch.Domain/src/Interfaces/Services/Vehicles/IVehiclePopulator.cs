/*
 * Builds a Vehicle asynchronously from a given vehicle, the user, and lists of layouts, layout
 * mappings, fleet vehicle types, makers and vehicle standards.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services.Vehicles;

using Model;
using System.Collections.Generic;
using System.Threading.Tasks;

public interface IVehiclePopulator
{
    Task<Vehicle> Populate(User user, IEnumerable<VehicleLayout> vehicleLayout, IEnumerable<ViewVehicleTypeNewVehicleLayoutMapping> mappingList, IEnumerable<FleetVehicleType> vehicleTypeList, IEnumerable<Maker> makerList, IEnumerable<VehicleStandard> vehicleStandards, Vehicle vehicle);
}
