/*
 * Draws one wheel position for the landscape grid. A subclass draws its axle segment first, then a
 * rounded wheel rectangle is drawn with its long side horizontal, filled in the position's
 * background colour and outlined in its border colour, with the display text centred on top. Steer
 * positions tilt the wheel by 15 degrees. A change to the position's TextColor recolours the label
 * directly, and any other property change redraws the view so OnDraw reads the colours and steer
 * flag again.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Belvabex.Common.App.Core.Models;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;
using MvvmCross.ViewModels;

#nullable enable
namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public abstract class LandscapeGridWheelPosition : LinearLayout
    {
        private const float WheelInset = 0.75f;
        private const float WidthToHeightMultiplier = 1.25f;
        private const int SteerRotationDegrees = 15;

        protected LandscapeGridWheelPosition(VehicleLayoutWheelPosition position, Context context) : base(context)
        {
            Position = position;
            Initialize(context);
            this.SetBackgroundColor(Color.Transparent);
        }
        
        protected float HorizontalCenter => Width / 2;

        protected float VerticalCenter => Height / 2;

        private VehicleLayoutWheelPosition Position { get; set; }
        private TextView TextView { get; set; }

        /// <summary>
        /// Position must already be set, because both the label text and its colour are read from
        /// it. The text is fixed here, so later DisplayText changes do not update it.
        /// </summary>
        protected void Initialize(Context context)
        {
            TextView = new VehicleLayoutCenteredTextView(context, GetDisplayText());
            UpdateTextViewColorForPosition();
            this.AddView(TextView);

            Position.PropertyChanged += OnPropertyChanged;
        }

        protected override void OnDraw(Canvas? canvas)
        {
            base.OnDraw(canvas);

            using var paint = new GridItemAxlePaint();
            // The axle is drawn before the wheel, so the wheel rectangle covers the part of the
            // line beneath it.
            DrawAxle(canvas, paint);

            using var wheelPaint = new Paint();
            using var rect = WheelRectF();
            wheelPaint.AntiAlias = true;
            wheelPaint.Color = Color.ParseColor(Position.BackgroundColor);
            wheelPaint.SetStyle(Paint.Style.Fill);
            
            if (Position.IsSteer)
            {
                TextView.Rotation = SteerRotationDegrees;
                // The canvas rotation comes after the axle is drawn, so only the wheel's fill and
                // border are tilted.
                canvas.Rotate(SteerRotationDegrees * -1, Width * 0.5f, Height * 0.5f);
            }

            canvas.DrawRoundRect(rect, 10, 10, wheelPaint);

            wheelPaint.SetStyle(Paint.Style.Stroke);
            wheelPaint.StrokeWidth = 5;
            wheelPaint.Color = Color.ParseColor(Position.BorderColor);

            canvas.DrawRoundRect(rect, 10, 10, wheelPaint);
        }

        public abstract void DrawAxle(Canvas canvas, GridItemAxlePaint paint);

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(Position.TextColor)))
            {
                UpdateTextViewColorForPosition();
                return;
            }

            this.Invalidate();
        }

        private void UpdateTextViewColorForPosition()
        {
            TextView.SetTextColor(Color.ParseColor(Position.TextColor));
        }

        private RectF WheelRectF()
        {
            // Example: a 100x80 view gives a short side of 60 and a long side of 75 laid
            // horizontally, so the rectangle spans x 12.5 to 87.5 and y 10 to 70. The centres are
            // integer halves, for example 100 / 2 = 50.
            var minDimension = System.Math.Min(Height, Width);
            var width = minDimension * WheelInset;
            var height = width * WidthToHeightMultiplier;

            return  new RectF(
                HorizontalCenter - (height * 0.5f),
                VerticalCenter - (width * 0.5f),
                HorizontalCenter + (height * 0.5f),
                VerticalCenter + (width * 0.5f)
                );
        }
        
        private string? GetDisplayText()
        {
            if (!this.Position.IsDisplayTextVisible)
            {
                return null;
            }

            return this.Position.DisplayText;
        }
    }
}
