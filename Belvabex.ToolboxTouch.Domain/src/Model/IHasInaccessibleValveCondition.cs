/*
 * Exposes a nullable flag, so null is a third state alongside true and false.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public interface IHasInaccessibleValveCondition
    {
        bool? InaccessibleValve { get; set; }
    }
}
