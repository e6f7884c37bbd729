/*
 * Pairs the shared ResponseResult outcome fields with one TrackedTireRimInspectionMapping payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireRimInspectionMappingResponseModel : ResponseResult
    {
        public TrackedTireRimInspectionMapping TrackedTireRimInspectionMapping { get; set; }
    }
}
