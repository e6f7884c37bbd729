/*
 * Combines the base class's full-height vertical line through the horizontal centre with a
 * full-width horizontal line at mid height, so the view draws a cross centred in its bounds.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class LandscapeSpineAxleWithWheelPositions : LandscapeHorizontalAxle
    {
        public LandscapeSpineAxleWithWheelPositions(Context context) : base(context)
        {
            this.SetBackgroundColor(Color.Transparent);
            this.SetMinimumHeight(3);
        }

        protected override void OnDraw(Canvas? canvas)
        {
            base.OnDraw(canvas);

            using var paint = new GridItemAxlePaint();
            DrawHorizontalAxle(canvas, paint);
        }

        private void DrawHorizontalAxle(Canvas? canvas, Paint paint)
        {
            canvas.DrawLine(Width, Height / 2, 0, Height / 2, paint);
        }
    }
}
