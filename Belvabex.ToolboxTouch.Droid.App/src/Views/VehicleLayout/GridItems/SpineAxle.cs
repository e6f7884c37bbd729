/*
 * Defines transparent LinearLayout grid cells that draw axle lines and a direction arrow. Each one
 * overrides OnDraw, calls the base drawing first and then strokes lines with a GridItemAxlePaint,
 * placing them from the view's current Width and Height. SpineAxle draws a horizontal line,
 * PortraitSpineAxle draws a vertical one, and PortraitSpineAxleWithWheelPositions adds a vertical
 * line on top of its base class's drawing. Arrow draws a chevron whose direction depends on the
 * orientation passed to its constructor.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class SpineAxle : LinearLayout
    {
        public SpineAxle(Context context) : base(context)
        {
            SetBackgroundColor(Color.Transparent);
            // A 3 pixel minimum gives an otherwise empty layout some height for the horizontal
            // line.
            SetMinimumHeight(3);
        }

        protected override void OnDraw(Canvas canvas)
        {
            // The base drawing runs first, so the axle line is painted over it.
            base.OnDraw(canvas);
            // A new paint is created and disposed on every draw.
            using (var Paint = new GridItemAxlePaint())
            {
                DrawHorizontalAxleLine(canvas, Paint);
            }
        }

        private void DrawHorizontalAxleLine(Canvas canvas, GridItemAxlePaint paint)
        {
            // A horizontal line through the vertical middle of the cell.
            canvas.DrawLine(0, Height / 2, Width, Height / 2, paint);
        }
    }
    public class Arrow : LinearLayout
    {
        private const int ARROW_OFFSET = 3;
        private const int ARROW_WIDTH = 30;
        /// <summary>
        /// This is set once in the constructor, so a change of orientation needs a new Arrow.
        /// </summary>
        private VehicleLayoutDisplayOrientation displayOrientation;
        public Arrow(Context context, VehicleLayoutDisplayOrientation vehicleLayoutDisplayOrientation) : base(context)
        {
            SetBackgroundColor(Color.Transparent);
            // The minimum width equals the arrowhead width, so LeftX and RightX stay inside the
            // view. For example, a width of 30 gives LeftX 0 and RightX 30.
            SetMinimumWidth(ARROW_WIDTH);
            displayOrientation = vehicleLayoutDisplayOrientation;
        }

        /// <summary>
        /// The arrowhead is ARROW_WIDTH wide, centred horizontally, and its tips sit one third in
        /// from the top and bottom.
        /// </summary>
        private int RightX => (Width / 2) + ARROW_WIDTH / 2;
        /// <summary>
        /// Integer division applies here; with a width of 100, LeftX is 35 and RightX is 65.
        /// </summary>
        private int LeftX => (Width / 2) - ARROW_WIDTH / 2;
        private int TopY => CalculatedArrowOffset;
        private int MiddleY => Height / 2;
        private int BottomY => Height - CalculatedArrowOffset;
        /// <summary>
        /// For example, a height of 90 gives an offset of 30, so the tips are at y 30 and 60 and
        /// the point is at y 45.
        /// </summary>
        private int CalculatedArrowOffset => Height / 3;
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            using (var Paint = new GridItemAxlePaint())
            {
                DrawArrow(canvas, Paint);
            }
        }

        private void DrawArrow(Canvas canvas, GridItemAxlePaint paint)
        {
            // Only the two landscape orientations draw anything; any other orientation leaves the
            // cell blank.
            if(displayOrientation == VehicleLayoutDisplayOrientation.LandscapeLeft)
            {
                DrawLeftArrow(canvas, paint);
                return;
            }
            if (displayOrientation == VehicleLayoutDisplayOrientation.LandscapeRight)
            {
                DrawRightArrow(canvas, paint);
                return;
            }
        }

        private void DrawRightArrow(Canvas canvas, GridItemAxlePaint paint)
        {
            // Both strokes start at LeftX and meet at RightX halfway down, so the point faces
            // right.
            canvas.DrawLine(LeftX, TopY, RightX, MiddleY, paint);
            canvas.DrawLine(LeftX, BottomY, RightX, MiddleY, paint);
        }

        private void DrawLeftArrow(Canvas canvas, GridItemAxlePaint paint)
        {
            // This mirrors DrawRightArrow: the strokes start at RightX and meet at LeftX, so the
            // point faces left.
            canvas.DrawLine(RightX, TopY, LeftX, MiddleY, paint);
            canvas.DrawLine(RightX, BottomY, LeftX, MiddleY, paint);
        }
    }
    /// <summary>
    /// Despite the method's name, it draws a vertical line through the centre, on top of whatever
    /// the base class draws.
    /// </summary>
    public class PortraitSpineAxleWithWheelPositions : PortraitHorizontalAxle
    {
        public PortraitSpineAxleWithWheelPositions(Context context) : base(context)
        {
            SetBackgroundColor(Color.Transparent);
            // As in PortraitSpineAxle, a 3 pixel minimum width leaves room for the centre line.
            SetMinimumWidth(3);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            using (var Paint = new GridItemAxlePaint())
            {
                DrawHorizontalAxle(canvas, Paint);
            }
        }

        private void DrawHorizontalAxle(Canvas canvas, Paint paint)
        {
            // An odd width is truncated; for example, a width of 5 puts the line at x 2.
            canvas.DrawLine(Width / 2, Height, Width / 2, 0, paint);
        }
    }

    public class PortraitSpineAxle : LinearLayout
    {
        public PortraitSpineAxle(Context context) : base(context)
        {
            SetBackgroundColor(Color.Transparent);
            SetMinimumWidth(3);
        }
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            using (var Paint = new GridItemAxlePaint())
            {
                DrawVerticalAxleLine(canvas, Paint);
            }
        }

        private void DrawVerticalAxleLine(Canvas canvas, GridItemAxlePaint paint)
        {
            // At the 3 pixel minimum width, the line falls at x 1, the middle pixel.
            canvas.DrawLine(Width / 2, 0, Width / 2, Height, paint);
        }
    }
}
