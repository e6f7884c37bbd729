/*
 * Portrait wheel position whose axle is a full-width horizontal line at mid height, which the base
 * class then covers with the wheel.
 */
using Android.Content;
using Android.Graphics;
using Belvabex.Common.App.Core.Models;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class PortraitInnerGridWheelPosition : PortraitGridWheelPosition
    {
        public PortraitInnerGridWheelPosition(VehicleLayoutWheelPosition position, Context context) : base(position, context)
        {
        }

        public override void DrawAxle(Canvas canvas, GridItemAxlePaint paint)
        {
            canvas.DrawLine(0, VerticalCenter, Width, VerticalCenter, paint);
        }
    }
}
