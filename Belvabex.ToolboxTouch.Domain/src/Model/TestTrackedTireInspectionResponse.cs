/*
 * Pairs the shared outcome fields with one TestTrackedTireInspection payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TestTrackedTireInspectionResponse : ResponseResult
    {
        public TestTrackedTireInspection TestTrackedTireInspection { get; set; }
    }
}
