/*
 * Adds a vertical stub, running from the centre up to the top edge, to the base class's full-width
 * horizontal line at mid height. The result is an upside-down T centred in the view.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class PortraitRearHorizontalAxle : PortraitHorizontalAxle
    {
        public PortraitRearHorizontalAxle(Context context) : base(context)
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
            // Drawn after base.OnDraw, so the stub meets the horizontal line exactly at the
            // centre.
            canvas.DrawLine(Width / 2, Height / 2, Width / 2, 0, paint);
        }
    }
}
