/*
 * Pairs the shared outcome fields with one ScrappedInspectionGroup payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class ScrappedInspectionGroupResponse : ResponseResult
    {
        public ScrappedInspectionGroup scrappedInspectionGroupModel { get; set; }
    }
}
