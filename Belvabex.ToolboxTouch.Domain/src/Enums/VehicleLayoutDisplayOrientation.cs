/*
 * Screen orientation for drawing a vehicle layout; Portrait is 0.
 */
namespace Belvabex.ToolboxTouch.Domain.Enums
{
    public enum VehicleLayoutDisplayOrientation
    {
        Portrait = 0,
        LandscapeLeft = 1,
        LandscapeRight = 2
    }
}
