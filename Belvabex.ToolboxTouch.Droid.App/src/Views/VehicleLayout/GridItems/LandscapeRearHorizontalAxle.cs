/*
 * Adds a horizontal stub at mid height, running from the centre to the left edge, to the base
 * class's full-height vertical centre line. The two lines meet at the centre, and the stub opens
 * to the left.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class LandscapeRearHorizontalAxle : LandscapeHorizontalAxle
    {
        public LandscapeRearHorizontalAxle(Context context) : base(context)
        {
            this.SetBackgroundColor(Color.Transparent);
            this.SetMinimumHeight(3);
        }

        protected override void OnDraw(Canvas? canvas)
        {
            base.OnDraw(canvas);

            using var paint = new GridItemAxlePaint();
            DrawHalfVerticalAxle(canvas, paint);
        }

        private void DrawHalfVerticalAxle(Canvas? canvas, GridItemAxlePaint paint)
        {
            // Drawn after base.OnDraw, so the stub overlays the vertical line at the centre point.
            canvas.DrawLine(Width / 2, Height / 2, 0, Height / 2, paint);
        }
    }
}
