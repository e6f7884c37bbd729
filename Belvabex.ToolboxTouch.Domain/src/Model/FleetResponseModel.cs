/*
 * Pairs the shared ResponseResult outcome fields with one Fleet payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetResponseModel : ResponseResult
    {
        public Fleet Fleet { get; set; }
    }
}
