/*
 * Callback signature for a view change, given the view as a string.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public delegate void ViewChanged(string view);
}
