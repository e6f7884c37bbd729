/*
 * Pairs the shared ResponseResult outcome fields with one TrackedTire payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireResponseModel : ResponseResult
    {
        public TrackedTire TrackedTireModel { get; set; }
    }
}
