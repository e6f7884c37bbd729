/*
 * Contract for objects holding a single settable string Value.
 */
namespace Belvabex.ToolboxTouch.Domain.Model.Interfaces
{
    public interface IHasValue
    {
        string Value { get; set; }
    }
}
