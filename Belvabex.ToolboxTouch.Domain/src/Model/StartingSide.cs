/*
 * Backed by a byte; Left is 0 and the default, and Right is 1.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum StartingSide : byte
    {
        Left = 0,

        Right = 1
    }
}
