/*
 * Pairs the shared outcome fields with one TestTrackedTireInspectionPhoto payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TestTrackedTireInspectionPhotoResponse : ResponseResult
    {
        public TestTrackedTireInspectionPhoto TestTrackedTireInspectionPhoto { get; set; }
    }
}
