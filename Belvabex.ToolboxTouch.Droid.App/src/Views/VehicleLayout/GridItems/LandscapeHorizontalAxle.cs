/*
 * Draws a single vertical line through the horizontal centre from top to bottom. The landscape
 * front, rear and spine subclasses call this first and then add their own segment.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class LandscapeHorizontalAxle : LinearLayout
    {
        public LandscapeHorizontalAxle(Context context) : base(context)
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
            // Width / 2 is integer division, so on an odd width the line sits half a pixel left of
            // the true centre.
            canvas.DrawLine(Width / 2, 0, Width / 2, Height, paint);
        }
    }
}
