/*
 * Shows one bold, centred axle number in a transparent LinearLayout and colours it with the active
 * colour when that axle is the view model's current selection, otherwise with the secondary text
 * colour. The constructor stores the view model first, because building the label reads
 * ShowAxleNumber from it. It then creates the label through the virtual SetupLabelTextView, so
 * subclasses can restyle it, and only afterwards subscribes to PropertyChanged. The colour is set
 * again on every draw and whenever CurrentSelectedAxle changes, and Dispose removes the
 * subscription.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Belvabex.Common.App.Core.Colors;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using MvvmCross.ViewModels;

#nullable enable
namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class AxleLabelItem : LinearLayout
    {
        private readonly ToolboxColors toolboxColors;
        private readonly bool isSpareTireAxle;

        public AxleLabelItem(Context context, int? axleNumber, bool isSpareTireAxle,
            VehicleLayoutUserControlViewModel viewModel) : base(context)
        {
            ViewModel = viewModel;
            this.SetBackgroundColor(Color.Transparent);
            this.toolboxColors = new ToolboxColors();
            this.isSpareTireAxle = isSpareTireAxle;
            this.Initialize(context, axleNumber);
            ViewModel.PropertyChanged += OnPropertyChanged;
        }

        public VehicleLayoutUserControlViewModel ViewModel { get; set; }
        protected TextView TextView { get; set; } = null!;
        protected int? AxleNumber { get; set; }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Unsubscribing on an explicit dispose drops the reference to this view that the view
            // model's event would otherwise keep.
            if (disposing && this.ViewModel != null)
            {
                ViewModel.PropertyChanged -= OnPropertyChanged;
            }
        }

        protected override void OnDraw(Canvas? canvas)
        {
            base.OnDraw(canvas);
            UpdateTextColor();
        }

        private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(ViewModel.CurrentSelectedAxle)))
            {
                UpdateTextColor();
            }
        }

        private void Initialize(Context context, int? axleNumber)
        {
            // Assigned before the label is built because GetAxleNumberForDisplay reads it.
            this.AxleNumber = axleNumber;
            this.SetupLabelTextView(context);
            this.AddView(this.TextView);
        }

        protected virtual void SetupLabelTextView(Context context)
        {
            this.TextView = new VehicleLayoutCenteredTextView(context, this.GetAxleNumberForDisplay());
            this.TextView.SetTypeface(TextView.Typeface, TypefaceStyle.Bold);
        }

        private void UpdateTextColor()
        {
            // A null axle number never equals a non-null selection, so such a label stays in the
            // secondary colour.
            if (AxleNumber == ViewModel.CurrentSelectedAxle)
            {
                this.TextView.SetTextColor(Color.ParseColor(toolboxColors.Active));
                return;
            }
            
            this.TextView.SetTextColor(Color.ParseColor(toolboxColors.SecondaryText));
        }

        protected string? GetAxleNumberForDisplay()
        {
            // The text is worked out once, at construction. For example, axle 3 with
            // ShowAxleNumber true and not a spare gives "3", while a spare axle or hidden numbers
            // give null.
            if (!this.ViewModel.ShowAxleNumber || this.isSpareTireAxle)
            {
                return null;
            }

            return (this.AxleNumber)?.ToString();
        }
    }
}
