/*
 * Contract exposing a read-only string for display, with no setter required.
 */
namespace Belvabex.ToolboxTouch.Domain.Model.Interfaces
{
    public interface IHasDisplayText
    {
        string DisplayText { get; }
    }
}
