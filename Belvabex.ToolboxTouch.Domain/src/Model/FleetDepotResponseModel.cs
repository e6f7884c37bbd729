/*
 * Pairs the shared ResponseResult outcome fields with one Depot payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetDepotResponseModel : ResponseResult
    {
        public Depot Depot { get; set; }
    }
}
