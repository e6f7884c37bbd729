/*
 * Landscape wheel position whose axle runs from the centre of the view down to the bottom edge,
 * the mirror of the left outer position.
 */
using Android.Content;
using Android.Graphics;
using Belvabex.Common.App.Core.Models;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;
#nullable enable
namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class LandscapeRightOuterGridWheelPosition : LandscapeGridWheelPosition
    {
        public LandscapeRightOuterGridWheelPosition(VehicleLayoutWheelPosition position, Context context) : base(position, context)
        {
        }

        public override void DrawAxle(Canvas canvas, GridItemAxlePaint paint)
        {
            canvas.DrawLine(HorizontalCenter, VerticalCenter, HorizontalCenter, Height, paint);
        }
    }
}
