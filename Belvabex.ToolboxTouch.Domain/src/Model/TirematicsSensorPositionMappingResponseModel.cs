/*
 * Pairs the shared ResponseResult outcome fields with one TirematicsSensorPositionMapping payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TirematicsSensorPositionMappingResponseModel : ResponseResult
    {
        public TirematicsSensorPositionMapping TirematicsSensorPositionMappingModel { get; set; }
    }
}
