/*
 * Vehicle defaults that extend the pressure defaults with a name, layout, size group and a list of
 * per-axle standards. Layout and size group appear both as objects and as ids, and only the size
 * group id is nullable.
 */
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model.Interfaces
{
    public interface IVehicleDefaults : IVehiclePressureDefaults
    {
        int? NoOfDaysVehicleNotSeen { get; set; }
        FleetVehicleSizeGroupRef FleetVehicleSizeGroupRef { get; set; }
        FleetVehicleLayout FleetVehicleLayout { get; set; }
        List<IVehicleStandard> VehicleDefaultStandards { get; set; }
        int? FleetVehicleSizeGroupRefId { get; set; }
        string Name { get; set; }
        int FleetVehicleLayoutId { get; set; }
    }
}
