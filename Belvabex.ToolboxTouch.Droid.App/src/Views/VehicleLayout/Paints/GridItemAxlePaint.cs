/*
 * Paint for grid axle lines, using the toolbox label colour and a 3-pixel stroke width.
 */
using Android.Graphics;
using Belvabex.Common.App.Core.Colors;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints
{
    public class GridItemAxlePaint : Paint
    {
        public GridItemAxlePaint()
        {
            Color = Color.ParseColor(new ToolboxColors().Label);
            StrokeWidth = 3;
        }
    }
}
