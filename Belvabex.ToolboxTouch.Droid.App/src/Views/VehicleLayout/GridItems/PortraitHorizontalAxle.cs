/*
 * Draws one horizontal line across the full width at mid height. The portrait front and rear
 * subclasses call this first and then add a vertical stub.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class PortraitHorizontalAxle : LinearLayout
    {
        public PortraitHorizontalAxle(Context context) : base(context)
        {
            this.SetBackgroundColor(Color.Transparent);
        }

        protected override void OnDraw(Canvas? canvas)
        {
            base.OnDraw(canvas);

            using var paint = new GridItemAxlePaint();
            DrawHorizontalAxleLine(canvas, paint);
        }

        private void DrawHorizontalAxleLine(Canvas? canvas, GridItemAxlePaint paint)
        {
            // Height / 2 is integer division, so a 5-pixel-tall view draws the line at y = 2.
            canvas.DrawLine(0, Height / 2, Width, Height / 2, paint);
        }
    }
}
