/*
 * Landscape wheel position whose axle is a full-height vertical line through the horizontal
 * centre, which the base class then covers with the wheel.
 */
using Android.Content;
using Android.Graphics;
using Belvabex.Common.App.Core.Models;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class LandscapeInnerGridWheelPosition : LandscapeGridWheelPosition
    {
        public LandscapeInnerGridWheelPosition(VehicleLayoutWheelPosition position, Context context) : base(position, context)
        {
        }

        public override void DrawAxle(Canvas canvas, GridItemAxlePaint paint)
        {
            canvas.DrawLine(HorizontalCenter, Height, HorizontalCenter, 0, paint);
        }
    }
}
