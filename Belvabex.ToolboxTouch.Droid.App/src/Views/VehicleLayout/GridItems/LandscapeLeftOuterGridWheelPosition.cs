/*
 * Landscape wheel position whose axle runs from the centre of the view up to the top edge, so no
 * line is drawn below the wheel.
 */
using Android.Content;
using Android.Graphics;
using Belvabex.Common.App.Core.Models;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;
#nullable enable
namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class LandscapeLeftOuterGridWheelPosition : LandscapeGridWheelPosition
    {
        public LandscapeLeftOuterGridWheelPosition(VehicleLayoutWheelPosition position, Context context) : base(position, context)
        {
        }

        public override void DrawAxle(Canvas canvas, GridItemAxlePaint paint)
        {
            canvas.DrawLine(HorizontalCenter, VerticalCenter, HorizontalCenter, 0, paint);
        }
    }
}
