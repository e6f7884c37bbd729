/*
 * Backed by a byte; Anticlockwise is 0 and the default, and Clockwise is 1.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum ReadDirection : byte
    {
        Anticlockwise = 0,

        Clockwise = 1
    }
}
