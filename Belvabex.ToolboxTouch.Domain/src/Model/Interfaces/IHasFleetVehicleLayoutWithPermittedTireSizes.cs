/*
 * Contract pairing a fleet vehicle layout with its permitted sizes, on an object that also carries
 * IHasId's Id.
 */
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model.Interfaces
{
    public interface IHasFleetVehicleLayoutWithPermittedTireSizes : IHasId
    {
        FleetVehicleLayout FleetVehicleLayout { get; set; }
        IEnumerable<FleetVehiclePermittedSize> FleetVehiclePermittedSizes { get; set; }
    }
}
