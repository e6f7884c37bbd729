/*
 * Which page opened the register new tire page; it has a single member.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public enum RegisterNewTirePageNavParent
    {
        REGISTER_TRACKED_TIRE_DETAILS,
    }
}
