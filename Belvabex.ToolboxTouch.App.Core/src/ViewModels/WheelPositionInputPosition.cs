/*
 * Wheel position input slots, ordered previous axle, tread depths, pressures, next axle.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public enum WheelPositionInputPosition
    {
        PreviousAxle,

        OuterTreadDepth,

        InnerTreadDepth,

        OuterPressure,

        InnerPressure,

        NextAxle,
    }
}
