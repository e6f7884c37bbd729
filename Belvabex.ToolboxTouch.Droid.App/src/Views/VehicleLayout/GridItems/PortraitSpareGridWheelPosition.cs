using Android.Content;
using Android.Graphics;
using Belvabex.Common.App.Core.Models;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    /// <summary>
    /// A spare wheel in the portrait layout: it sits on no axle, so no axle line is drawn to it.
    /// </summary>
    public class PortraitSpareGridWheelPosition : PortraitGridWheelPosition
    {
        public PortraitSpareGridWheelPosition(VehicleLayoutWheelPosition position, Context context) : base(position, context)
        {
        }

        public override void DrawAxle(Canvas canvas, GridItemAxlePaint paint)
        {
        }
    }
}
