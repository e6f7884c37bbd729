/*
 * Pairs the shared ResponseResult outcome fields with one FleetVisit payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetVisitResponseModel : ResponseResult
    {
        public FleetVisit FleetVisit { get; set; }
    }
}
