/*
 * The values are explicit and not in declared order: Mount 0, Inspect 1, Demount 2, Rotate 3.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum InspectionAction
    {
        Inspect = 1,

        Rotate = 3,

        Demount = 2,

        Mount = 0
    }
}
