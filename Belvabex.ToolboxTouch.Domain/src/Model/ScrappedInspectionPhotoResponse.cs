/*
 * Pairs the shared outcome fields with one ScrappedInspectionPhoto payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class ScrappedInspectionPhotoResponse : ResponseResult
    {
        public ScrappedInspectionPhoto scrappedInspectionPhotoModel { get; set; }
    }
}
