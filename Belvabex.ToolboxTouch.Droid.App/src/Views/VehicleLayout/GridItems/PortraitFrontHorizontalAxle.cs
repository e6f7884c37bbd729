/*
 * Adds a vertical stub, running from the centre down to the bottom edge, to the base class's
 * full-width horizontal line at mid height, giving a T shape centred in the view.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class PortraitFrontHorizontalAxle : PortraitHorizontalAxle
    {
        public PortraitFrontHorizontalAxle(Context context) : base(context)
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

        private void DrawHalfVerticalAxle(Canvas canvas, Paint paint)
        {
            // Integer halves are used, so a 7-pixel-wide view places the stub at x = 3.
            canvas.DrawLine(Width / 2, Height / 2, Width / 2, Height, paint);
        }
    }
}
