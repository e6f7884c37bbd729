/*
 * Pairs the shared outcome fields with one ScrappedInspection payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class ScrappedInspectionResponse : ResponseResult
    {
        public ScrappedInspection scrappedInspectionModel { get; set; }
    }
}
