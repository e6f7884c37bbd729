/*
 * Selectable item that carries a fleet ID.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public interface IFleetSelectable
    {
        int FleetId { get; }
    }
}
