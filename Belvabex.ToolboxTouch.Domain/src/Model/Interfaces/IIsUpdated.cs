/*
 * Contract for objects carrying a settable boolean IsUpdated flag.
 */
namespace Belvabex.ToolboxTouch.Domain.Model.Interfaces
{
    public interface IIsUpdated
    {
        bool IsUpdated { get; set; }
    }
}
