/*
 * Backed by a byte; InnerFirst is 0 and the default, and OuterFirst is 1.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum TyreDirection : byte
    {
        InnerFirst = 0,

        OuterFirst = 1
    }
}
