/*
 * Contract for objects carrying a settable boolean deletion flag, IsDeleted.
 */
namespace Belvabex.ToolboxTouch.Domain.Model.Interfaces
{
    public interface IHasDeleteFlag
    {
        bool IsDeleted { get; set; }
    }
}
