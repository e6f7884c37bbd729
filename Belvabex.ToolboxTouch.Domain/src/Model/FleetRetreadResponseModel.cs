/*
 * Pairs the shared ResponseResult outcome fields with one FleetRetread, exposed as FleeRetread.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetRetreadResponseModel : ResponseResult
    {
        public FleetRetread FleeRetread { get; set; }
    }
}
