/*
 * Portrait wheel position whose axle runs at mid height from the centre to the left edge, the
 * mirror of the left outer position.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Belvabex.Common.App.Core.Models;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;
#nullable enable
namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class PortraitRightOuterGridWheelPosition : PortraitGridWheelPosition
    {
        public PortraitRightOuterGridWheelPosition(VehicleLayoutWheelPosition position, Context context) : base(position, context)
        {
        }

        public override void DrawAxle(Canvas canvas, GridItemAxlePaint paint)
        {
            canvas.DrawLine(HorizontalCenter, VerticalCenter, 0, VerticalCenter, paint);
        }
    }
}
