/*
 * Contract for objects identified by a settable integer Id.
 */
namespace Belvabex.ToolboxTouch.Domain.Model.Interfaces
{
    public interface IHasId
    {
        int Id { get; set; }
    }
}
