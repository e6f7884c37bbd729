/*
 * Pairs the shared ResponseResult outcome fields with one TirematicsSensor payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TirematicsSensorResponseModel : ResponseResult
    {
        public TirematicsSensor TirematicsSensorModel { get; set; }
    }
}
