/*
 * Settable integer Id and string Name, declared separately from IHasId.
 */
namespace Belvabex.ToolboxTouch.Domain.Model.Interfaces
{
    public interface IHasIdAndNameProperty
    {
        int Id { get; set; }
        string Name { get; set; }
    }
}
