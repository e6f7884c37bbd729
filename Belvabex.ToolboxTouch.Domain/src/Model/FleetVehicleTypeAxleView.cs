/*
 * Pairs an axle code with a fleet vehicle type id and declares no primary key.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetVehicleTypeAxleView : ValidatableBindableBase
    {
        public string AxleCode { get; set; }
        public int FleetVehicleTypeId { get; set; } 
    }
}
