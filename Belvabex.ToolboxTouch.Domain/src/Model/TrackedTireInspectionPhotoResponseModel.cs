/*
 * Pairs the shared ResponseResult outcome fields with one TrackedTireInspectionPhoto payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireInspectionPhotoResponseModel : ResponseResult
    {
        public TrackedTireInspectionPhoto TrackedTireInspectionPhoto { get; set; }
    }
}
