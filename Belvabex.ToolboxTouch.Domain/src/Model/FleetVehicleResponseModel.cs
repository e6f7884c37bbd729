/*
 * Pairs the shared ResponseResult outcome fields with a FleetVehicleType, exposed as FleetVehicle.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetVehicleResponseModel : ResponseResult
    {
        public FleetVehicleType FleetVehicle { get; set; }
    }
}
