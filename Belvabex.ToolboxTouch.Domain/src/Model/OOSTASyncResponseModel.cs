/*
 * Wraps a single ScrappedInspectionsResponseModel, which stays null until assigned.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class OOSTASyncResponseModel
    {
        public ScrappedInspectionsResponseModel ScrappedInspectionsResponse { get; set; }
    }
}
