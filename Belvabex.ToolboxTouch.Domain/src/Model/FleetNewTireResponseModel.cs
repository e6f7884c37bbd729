/*
 * Pairs the shared ResponseResult outcome fields with one FleetNewTire payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetNewTireResponseModel : ResponseResult
    {
        public FleetNewTire FleetNewTire { get; set; }
    }
}
