/*
 * Pairs the shared ResponseResult outcome fields with one TrackedTireInspectionSuggestedService
 * payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireInspectionSuggestedServiceResponseModel : ResponseResult
    {
        public TrackedTireInspectionSuggestedService TrackedTireInspectionSuggestedService { get; set; }
    }
}
