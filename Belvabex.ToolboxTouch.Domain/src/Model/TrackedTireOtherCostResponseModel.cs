/*
 * Pairs the shared ResponseResult outcome fields with one TrackedTireOtherCost payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireOtherCostResponseModel:ResponseResult
    {
        public TrackedTireOtherCost TrackedTireOtherCostModel { get; set; }
    }
}
