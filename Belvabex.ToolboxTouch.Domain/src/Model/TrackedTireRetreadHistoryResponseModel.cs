/*
 * Pairs the shared ResponseResult outcome fields with one TrackedTireRetreadHistory payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireRetreadHistoryResponseModel:ResponseResult
    {
        public TrackedTireRetreadHistory TrackedTireRetreadHistoryModel { get; set; }
    }
}
