/*
 * Whether a tirematics sensor is in stock or installed.
 */
namespace Belvabex.ToolboxTouch.Domain.Enums
{
    public enum TirematicsSensorStatus
    {
        InStock = 1,
        Installed = 2
    }
}
