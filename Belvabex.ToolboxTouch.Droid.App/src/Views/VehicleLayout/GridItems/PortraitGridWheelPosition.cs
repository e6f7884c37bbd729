/*
 * Portrait counterpart of the landscape wheel position. A subclass draws its axle segment first,
 * then a rounded wheel rectangle is drawn with its long side vertical, filled in the position's
 * background colour and bordered in its border colour, with the display text centred at the
 * portrait label size. Steer positions are tilted by 15 degrees and drawn 10 percent shorter. A
 * TextColor change recolours the label in place, and any other property change invalidates the
 * view so OnDraw reads the colours and steer state again.
 */
using System;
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
    public abstract class PortraitGridWheelPosition : LinearLayout
    {
        private const float WheelInset = 0.75f;
        private const float HeightToWidthMultiplier = 1.25f;
        private const int SteerRotationDegrees = 15;

        protected PortraitGridWheelPosition(VehicleLayoutWheelPosition position, Context context) : base(context)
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
        /// The initial colour is applied after subscribing. The label text comes from
        /// GetDisplayText once and is not refreshed later.
        /// </summary>
        protected void Initialize(Context context)
        {
            TextView = new VehicleLayoutCenteredTextView(context, GetDisplayText(), PortraitVehicleLayoutGridView.PORTRAIT_LABEL_TEXT_SIZE);
            this.AddView(TextView);

            Position.PropertyChanged += OnPropertyChanged;
            UpdateTextViewColorForPosition();
        }

        protected override void OnDraw(Canvas? canvas)
        {
            base.OnDraw(canvas);

            using var paint = new GridItemAxlePaint();
            // Drawn before the wheel, so the wheel covers the line where the two overlap.
            DrawAxle(canvas, paint);

            using var wheelPaint = new Paint();
            using var rect = WheelRectF();
            wheelPaint.AntiAlias = true;
            wheelPaint.Color = Color.ParseColor(Position.BackgroundColor);
            wheelPaint.SetStyle(Paint.Style.Fill);

            if (Position.IsSteer)
            {
                TextView.Rotation = SteerRotationDegrees;
                // Applied after the axle is drawn, so the rotation tilts only the wheel.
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
                // Same recolouring as UpdateTextViewColorForPosition, done without redrawing the
                // wheel.
                this.TextView.SetTextColor(Color.ParseColor(this.Position.TextColor));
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
            // Example: an 80x100 view gives a width of 60 and a height of 75. A steer position
            // shrinks the height to 67.5, so the rectangle spans x 10 to 70 and y 16.25 to 83.75
            // around the centre (40, 50).
            var minDimension = Math.Min(Height, Width);
            var width = minDimension * WheelInset;
            var height = width * HeightToWidthMultiplier;

            if (Position.IsSteer)
            {
                height = height * .9f;
            }
            
            return new RectF(
                HorizontalCenter - (width * 0.5f),
                VerticalCenter - (height * 0.5f),
                HorizontalCenter + (width * 0.5f),
                VerticalCenter + (height * 0.5f)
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
