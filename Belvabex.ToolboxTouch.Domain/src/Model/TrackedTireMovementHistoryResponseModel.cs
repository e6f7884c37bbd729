/*
 * Pairs the shared ResponseResult outcome fields with one TrackedTireMovementHistory payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireMovementHistoryResponseModel : ResponseResult
    {
        public TrackedTireMovementHistory TrackedTireMovementHistory { get; set; }
    }
}
