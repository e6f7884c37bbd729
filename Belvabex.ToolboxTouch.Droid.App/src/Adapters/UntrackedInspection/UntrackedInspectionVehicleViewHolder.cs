/*
 * Binds one row of an untracked-inspection vehicle list to its view model and draws a scaled
 * vehicle layout picture. The constructor looks up the child views and attaches a
 * PortraitVehicleLayout drawable to the image view. It then defers binding setup until the row
 * gets a data context. SetupBindings wires texts and visibilities to the view model and fixes the
 * two label colors. SetVehicleLayout is called separately with a layout view model, feeds it to
 * the drawable and adjusts the image view's height from the drawable's estimate.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Belvabex.Common.App.Core.Colors;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Drawables;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.UntrackedInspection
{
    internal class UntrackedInspectionVehicleViewHolder : MvxRecyclerViewHolder
    {
        /// <summary>
        /// Fraction of the display width used to estimate the layout height: 0.15 on tablets, 0.3
        /// otherwise.
        /// </summary>
        private readonly float vehicleLayoutWidthMultiplier;
        private readonly Context context;
        private readonly TextView vehicleNumber;
        private readonly TextView secondaryText;
        private readonly TextView lastSeen;
        private readonly TextView lastInspectionDateTime;
        private readonly Group countContainer;
        private readonly TextView criticalCount;
        private readonly TextView warningCount;
        private readonly TextView criticalLabel;
        private readonly TextView warningLabel;
        private readonly Space space;
        private readonly ImageView vehicleLayoutImageView;
        
        /// <summary>
        /// Created once per holder; as the holder is recycled for other rows, SetVehicleLayout only
        /// swaps the drawable's view model.
        /// </summary>
        private PortraitVehicleLayout portraitVehicleLayout;

        private readonly IToolboxColors toolboxColors;

        public UntrackedInspectionVehicleViewHolder(View itemView, IMvxAndroidBindingContext bindingContext) : base(itemView, bindingContext)
        {
            vehicleNumber = itemView.FindViewById<TextView>(Resource.Id.untrackedInspectionVehicleNumber);
            secondaryText = itemView.FindViewById<TextView>(Resource.Id.untrackedInspectionSecondaryText);
            lastSeen = itemView.FindViewById<TextView>(Resource.Id.untrackedInspectionLastSeen);
            lastInspectionDateTime = itemView.FindViewById<TextView>(Resource.Id.untrackedInspectionLastInspection);
            countContainer = itemView.FindViewById<Group>(Resource.Id.untrackedInspectionCountContainer);
            criticalCount = itemView.FindViewById<TextView>(Resource.Id.untrackedInspectionCriticalCount);
            warningCount = itemView.FindViewById<TextView>(Resource.Id.untrackedInspectionWarningCount);
            criticalLabel = itemView.FindViewById<TextView>(Resource.Id.untrackedInspectionCriticalLabel);
            warningLabel = itemView.FindViewById<TextView>(Resource.Id.untrackedInspectionWarningLabel);
            space = itemView.FindViewById<Space>(Resource.Id.untrackedInspectionSpace);
            vehicleLayoutImageView = itemView.FindViewById<ImageView>(Resource.Id.untrackedInspectionVehicleLayout);
            
            // The same drawable instance stays attached to the image view, so later view model
            // changes reach the picture through SetViewModel alone.
            portraitVehicleLayout = new PortraitVehicleLayout();
            vehicleLayoutImageView.SetImageDrawable(portraitVehicleLayout);
            toolboxColors = new ToolboxColors();

            context = itemView.Context;
            vehicleLayoutWidthMultiplier = DimensionHelper.IsDeviceTablet() ? 0.15f : 0.3f;
            // DelayBind runs SetupBindings once a data context is set, so the binding set is
            // created against the row's view model.
            this.DelayBind(SetupBindings);
        }
        public Context GetContext => context;
        public void SetupBindings()
        {
            var set = this.CreateBindingSet<UntrackedInspectionVehicleViewHolder, UntrackedInspectionVehicleViewModel>();

            set.Bind(vehicleNumber).For(c => c.Text).To(vm => vm.MainText);
            set.Bind(secondaryText).For(c => c.Text).To(vm => vm.SecondaryText);
            set.Bind(lastSeen).For(c => c.Text).To(vm => vm.LastSeen);
            set.Bind(lastInspectionDateTime).For(c => c.Text).To(vm => vm.LastInspectionDateTime);
            // The count group and the spacer both follow HasInspection, so counts and spacing
            // appear or disappear together.
            set.Bind(countContainer).For(c => c.Visibility).To(vm => vm.HasInspection).WithConversion<BoolToVisibilityConverter>();
            set.Bind(criticalLabel).For(c => c.Text).To(vm => vm.CriticalLabel);
            // Label colors come from the palette, not the view model, so they are set once here
            // instead of bound.
            criticalLabel.SetTextColor(Color.ParseColor(toolboxColors.Critical));
            set.Bind(criticalCount).For(c => c.Text).To(vm => vm.CriticalCount);
            set.Bind(warningLabel).For(c => c.Text).To(vm => vm.WarningLabel);
            warningLabel.SetTextColor(Color.ParseColor(toolboxColors.Warning));
            set.Bind(warningCount).For(c => c.Text).To(vm => vm.WarningCount);
            set.Bind(space).For(c => c.Visibility).To(vm => vm.HasInspection).WithConversion<BoolToVisibilityConverter>();

            set.Apply();
        }

        public void SetVehicleLayout(IVehicleLayoutUserControlViewModel viewModel)
        {
            portraitVehicleLayout.SetViewModel(viewModel);
            var layoutParams = vehicleLayoutImageView.LayoutParameters;
            // The width passed is the display width times the multiplier. For example, 1080 px ×
            // 0.3 gives 324 px on a phone. The current layout height is passed alongside.
            var estimatedHeight = portraitVehicleLayout.GetEstimatedHeight(Convert.ToInt32(Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Width * vehicleLayoutWidthMultiplier), layoutParams.Height);
            
            // Takes the estimate only when it is above the minimum height and differs from the
            // current height.
            if (estimatedHeight > vehicleLayoutImageView.MinimumHeight && estimatedHeight != layoutParams.Height)
            {
                layoutParams.Height = estimatedHeight;
                return;
            }

            // An estimate below the minimum clamps to the minimum, but only when the current
            // height is larger. An estimate exactly equal to the minimum matches neither branch,
            // so the height is left as it is.
            if (estimatedHeight < vehicleLayoutImageView.MinimumHeight && vehicleLayoutImageView.MinimumHeight < layoutParams.Height)
            {
                layoutParams.Height = vehicleLayoutImageView.MinimumHeight;
                return;
            }
        }
    }
}
