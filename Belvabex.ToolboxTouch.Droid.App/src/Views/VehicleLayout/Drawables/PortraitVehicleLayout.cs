/*
 * Draws a top-down portrait wheel diagram onto a canvas from the view model's wheel positions,
 * which carry 1-based XAxis columns and YAxis rows. The grid size comes from the largest XAxis and
 * YAxis. These counts are cached until SetViewModel clears them, and at least five columns are
 * used. Draw splits the bounds into cells, then paints axle lines, wheels and the centre spine in
 * that order, so wheels sit over their axle lines and the spine goes over both. SetBounds and
 * IntrinsicHeight both go through GetEstimatedHeight, so the height follows the width.
 */
using System;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Belvabex.Common.App.Core.Models;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Helper;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Drawables
{
    public class PortraitVehicleLayout : Drawable
    {
        private const int MinColumnCount = 5;
        /// <summary>
        /// Wheels take 75% of the smaller cell dimension, leaving a margin inside each cell.
        /// </summary>
        private const float WheelInset = 0.75f;
        private const float HeightToWidthMultiplier = 1.25f; // wheel height is 125% of width
        private const int SteerRotationDegrees = -10; // anticlockwise
        private const int StrokeWidth = 1;
        private const int CanvasTopPadding = 20;

        /// <summary>
        /// Shared by every draw helper, and each helper sets the color it needs before drawing
        /// because the previous call leaves it changed.
        /// </summary>
        private readonly Paint paint;

        /// <summary>
        /// These are derived lazily from the view model, and null means not yet computed for the
        /// current one.
        /// </summary>
        private int? rowCount;
        private int? actualColumnCount;
        private int? adjustedColumnCount;

        public PortraitVehicleLayout()
        {
            paint = new Paint {AntiAlias = true, StrokeWidth = StrokeWidth};
            DefaultWidthInDP = 130;
        }

        public int DefaultWidthInDP { get; set; }

        private IVehicleLayoutUserControlViewModel ViewModel { get; set; }

        private int RowCount
        {
            get
            {
                if (!rowCount.HasValue)
                {
                    // LINQ Max throws on an empty list, so these counts need at least one wheel
                    // position.
                    rowCount = ViewModel.WheelPositions.Max(l => l.YAxis);
                }

                return rowCount.Value;
            }
        }

        private int ActualColumnCount
        {
            get
            {
                if (!actualColumnCount.HasValue)
                {
                    actualColumnCount = ViewModel.WheelPositions.Max(l => l.XAxis);
                }

                return actualColumnCount.Value;
            }
        }

        private int AdjustedColumnCount
        {
            get
            {
                if (!adjustedColumnCount.HasValue)
                {
                    // A vehicle spanning 3 columns is laid out as if it had 5, so each cell is a
                    // fifth of the width.
                    adjustedColumnCount = ActualColumnCount >= MinColumnCount ? ActualColumnCount : MinColumnCount;
                }

                return adjustedColumnCount.Value;
            }
        }

        public override int Opacity => -1;

        public void SetViewModel(IVehicleLayoutUserControlViewModel viewModel)
        {
            ViewModel = viewModel;
            // The cached counts belong to the previous view model, so they must be cleared before
            // the redraw.
            ResetValues();
            InvalidateSelf();
        }

        public override int IntrinsicHeight => GetEstimatedHeight(IntrinsicWidth, base.IntrinsicHeight);

        public override int IntrinsicWidth
        {
            get
            {
                var defaultWidth = Bounds.Width();
                // Before bounds are set, the width falls back to DefaultWidthInDP converted to
                // pixels.
                return defaultWidth > 0 ? defaultWidth : DimensionHelper.ConvertDevicePixelsToPixels(DefaultWidthInDP);
            }
        }

        public override void Draw(Canvas canvas)
        {
            if (ViewModel == null)
            {
                return;
            }

            var width = Bounds.Width();
            var height = Bounds.Height();

            if (height <= 0 || width <= 0)
            {
                return;
            }

            // From here on, width and height are cell sizes. With integer division, 130x120 bounds
            // with 5 columns and 3 rows give 26x40 cells.
            width /= AdjustedColumnCount;
            height /= RowCount;

            // Axle numbers are matched from 0 through RowCount. Each non-empty group draws one
            // horizontal line at the row of its first wheel.
            for (var i = 0; i <= RowCount; i++)
            {
                var wheels = ViewModel.WheelPositions.Where(w => w.AxleNumber == i);
                if (wheels.Any())
                {
                    var minX = wheels.Min(w => w.XAxis);
                    var maxX = wheels.Max(w => w.XAxis);
                    var axle = wheels.First().YAxis;
                    DrawHorizondalAxle(canvas, width, height, axle, minX, maxX);
                }
            }

            foreach (var wheelPosition in ViewModel.WheelPositions)
            {
                DrawWheel(canvas, width, height, wheelPosition.XAxis,wheelPosition.YAxis, wheelPosition.BackgroundColor, wheelPosition.IsSteer);
            }

            var minYAxis = ViewModel.WheelPositions.Min(w => w.YAxis);
            var maxYAxis = ViewModel.WheelPositions.Max(w => w.YAxis);

            // The spine position uses the actual column count, not the padded one.
            DrawVerticalAxle(canvas, width, height, minYAxis, maxYAxis, ActualColumnCount);
        }

        public override void SetBounds(int left, int top, int right, int bottom)
        {
            // The requested bottom is replaced by the height estimated from right, so the
            // drawable's height tracks its width.
            base.SetBounds(left, top, right, GetEstimatedHeight(right, bottom));
        }

        public override void SetAlpha(int alpha)
        {
            // Do nothing
        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {
            // Do nothing
        }

        public int GetEstimatedHeight(int width, int height)
        {
            if (ViewModel == null || width <= 0)
            {
                return height;
            }

            // Space is allowed for one wheel height more than RowCount. With width 130 and 5
            // columns, each cell is 26 wide and a wheel is 26*0.75*1.25 = 24.375 tall. With 3
            // rows, (int)(24.375*4) = 97, plus 20 of padding, gives 117.
            width = width / AdjustedColumnCount;
            var minWheelHeight = width * WheelInset * HeightToWidthMultiplier;
            var desiredViewHeight = (int)(minWheelHeight * RowCount + minWheelHeight) + CanvasTopPadding;

            return desiredViewHeight; 
        }

        private void DrawWheel(Canvas canvas, float width, float height, int x, int y, string color, bool isSteer)
        {
            // Positions are 1-based, so they are shifted to 0-based cell indices.
            x--;
            y--;
            var minWheelDimension = Math.Min(height, width) * WheelInset;

            var halfWidth = width / 2;
            var halfHeight = height / 2;

            // Although named width, this is the wheel's height. Wheels are minWheelDimension wide
            // and 1.25 times that tall, centred in the cell, so a 26x40 cell gives 19.5 by 24.375.
            var wheelWidth = minWheelDimension * HeightToWidthMultiplier;
            var wheelHalfWidth = minWheelDimension * 0.5f;
            var wheelHalfHeight = wheelWidth * 0.5f;

            var horition = x * width;
            var vertition = y * height;

            var left = horition + (halfWidth - wheelHalfWidth);
            var top = vertition + (halfHeight - wheelHalfHeight);
            var right = horition + (halfWidth + wheelHalfWidth);
            var bottom = vertition + (halfHeight + wheelHalfHeight);

            var bounds = new RectF(left, top, right, bottom);

            if (isSteer)
            {
                canvas.Save();
                // Steer wheels are tilted 10 degrees anticlockwise about their top-left corner.
                // Save and Restore keep the rotation off later drawing.
                canvas.Rotate(SteerRotationDegrees, left, top);
            }

            paint.Color = Color.ParseColor(color);
            paint.SetStyle(Paint.Style.Fill);
            canvas.DrawRoundRect(bounds, 10f, 10f, paint);

            // Only this exact uppercase string gets a black outline, giving white wheels a visible
            // edge.
            if (color == "#FFFFFF")
            {
                paint.SetStyle(Paint.Style.Stroke);
                paint.Color = Color.Black;
                canvas.DrawRect(bounds, paint);
            }
            

            if (isSteer)
            {
                canvas.Restore();
            }
        }

        private void DrawVerticalAxle(Canvas canvas, float width, float height, int minYAxis, int maxYAxis, int maxXAxis)
        {
            minYAxis -= 1;

            paint.Color = Color.Black;
            // maxXAxis/2 is integer division, so with 5 columns the spine runs through the centre
            // of the third column (index 2).
            var vertition = (width * (maxXAxis / 2)) + (width / 2);
            var halfMinimalHeightCell = height / 2;
            // The line runs from the centre of row minYAxis to the centre of row maxYAxis. With
            // 40-pixel rows, rows 1 to 3 give y from 20 to 100.
            canvas.DrawLine(vertition, minYAxis * height + halfMinimalHeightCell, vertition, maxYAxis * height - halfMinimalHeightCell, paint);
        }

        private void DrawHorizondalAxle(Canvas canvas, float width, float height, int axle, int minXAxis, int maxXAxis)
        {
            axle -= 1;
            minXAxis -= 1;

            paint.Color = Color.Black;

            // The line runs from the centre of column minXAxis to the centre of column maxXAxis,
            // at the vertical centre of the axle's row.
            var horition = axle * height + (height / 2);
            var halfMinimalWidthCell = width / 2;
            canvas.DrawLine(minXAxis * width + halfMinimalWidthCell, horition, maxXAxis * width - halfMinimalWidthCell, horition, paint);
        }

        private void ResetValues()
        {
            rowCount = null;
            actualColumnCount = null;
            adjustedColumnCount = null;
        }
    }
}
