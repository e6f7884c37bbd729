/*
 * Pairs the shared outcome fields with a TrackerInspectionResultModel payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireInspectionResponseModel : ResponseResult
    {
        public TrackerInspectionResultModel TrackerInspectionResultModel { get; set; }

    }
}
