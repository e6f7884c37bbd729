/*
 * Draws one horizontal line across the full width at mid height. The minimum height of 3 pixels
 * keeps the view from being measured shorter than that.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class LandscapeSpineAxle : LinearLayout
    {
        public LandscapeSpineAxle(Context context) : base(context)
        {
            this.SetBackgroundColor(Color.Transparent);
            this.SetMinimumHeight(3);
        }

        protected override void OnDraw(Canvas? canvas)
        {
            base.OnDraw(canvas);

            using var paint = new GridItemAxlePaint();
            DrawHorizontalAxleLine(canvas, paint);
        }

        private void DrawHorizontalAxleLine(Canvas? canvas, GridItemAxlePaint paint)
        {
            canvas.DrawLine(0, Height / 2, Width, Height / 2, paint);
        }
    }
}
