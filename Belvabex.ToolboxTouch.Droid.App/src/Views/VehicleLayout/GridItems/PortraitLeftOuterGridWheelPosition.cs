/*
 * Portrait wheel position whose axle runs at mid height from the centre to the right edge, so no
 * line is drawn to the left of the wheel.
 */
using Android.Content;
using Android.Graphics;
using Belvabex.Common.App.Core.Models;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;
#nullable enable
namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class PortraitLeftOuterGridWheelPosition : PortraitGridWheelPosition
    {
        public PortraitLeftOuterGridWheelPosition(VehicleLayoutWheelPosition position, Context context) : base(position, context)
        {
        }

        public override void DrawAxle(Canvas canvas, GridItemAxlePaint paint)
        {
            canvas.DrawLine(HorizontalCenter, VerticalCenter, Width, VerticalCenter, paint);
        }
    }
}
