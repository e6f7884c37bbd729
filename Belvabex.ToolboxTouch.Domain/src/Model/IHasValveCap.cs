/*
 * Exposes two settable nullable flags for whether the cap is present and whether it is replaced.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public interface IHasValveCap
    {
        bool? IsCapPresent { get; set; }
        
        bool? IsReplace { get; set; }
    }
}
