/*
 * Shows one tracked vehicle as a RecyclerView row: it paints a vehicle layout drawable into an
 * image view and ties each row control to a TrackerVehicleViewModel through MvvmCross bindings.
 * The constructor creates the drawable and defers binding setup. SetBindings then builds a single
 * binding set, lets each Bind helper add its bindings and applies them together. Colors come from
 * one ToolboxColors instance and are parsed into Android colors for bool-keyed dictionary
 * conversions. SetVehicleLayout is called separately to give the drawable its layout view model
 * and to adjust the image view's height.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Colors;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Drawables;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.Tracker
{  
    internal class TrackerVehicleViewHolder : MvxRecyclerViewHolder
    {
        /// <summary>
        /// Holds the string colors that each Bind helper turns into Android colors with
        /// Color.ParseColor.
        /// </summary>
        private readonly IToolboxColors ToolboxColors;
        private readonly ImageView vehicleLayoutImageView;
        /// <summary>
        /// The same drawable instance stays in the image view for the holder's lifetime, and
        /// SetVehicleLayout only swaps the view model it draws from.
        /// </summary>
        private PortraitVehicleLayout portraitVehicleLayout;

        public TrackerVehicleViewHolder(View view, IMvxAndroidBindingContext context) : base(view, context)
        {
            // Each holder creates its own ToolboxColors instance instead of sharing one.
            ToolboxColors = new ToolboxColors();
            vehicleLayoutImageView = view.FindViewById<ImageView>(Resource.Id.tracker_vehicle_layout);
            portraitVehicleLayout = new PortraitVehicleLayout();
            // The drawable is installed here, before any bindings exist, so the image view already
            // has content when SetVehicleLayout later feeds it a view model.
            vehicleLayoutImageView.SetImageDrawable(portraitVehicleLayout);
            // DelayBind postpones SetBindings until the holder's binding context is ready, so the
            // binding set is built against a data context rather than at construction.
            this.DelayBind(() =>
            {
                SetBindings(view);
            });
        }

        private void SetBindings(View view)
        {           
            // One set collects every binding from the helpers below, so they can all be registered
            // in a single step.
            var set = this.CreateBindingSet<TrackerVehicleViewHolder, TrackerVehicleViewModel>();
            
            BindVehicleImageView(view, set);
            BindVehicleNumber(view, set);
            BindTirematicsIndicator(view, set);
            BindCriticalCountControls(view, set);
            BindWarningCountControls(view, set);
            BindNeedsPolicy(view, set);
            BindLastInspectionControls(view, set);
            BindLastCommunicatedControls(view, set);
            BindVehicleLocation(view, set);
            
            // Apply registers every binding added above at once, so any binding must be added to
            // the set before this call.
            set.Apply();
        }

        private void BindVehicleImageView(View view, MvxFluentBindingDescriptionSet<TrackerVehicleViewHolder, TrackerVehicleViewModel> bindingSet)
        {
            // This looks up the same view as vehicleLayoutImageView again. Its visibility follows
            // Vehicle.ImageSource, separately from what the drawable draws.
            var ivVehicleImage = view.FindViewById<ImageView>(Resource.Id.tracker_vehicle_layout);

            bindingSet.Bind(ivVehicleImage)
                .For(c => c.Visibility)
                .To(vm => vm.Vehicle.ImageSource)
                .WithConversion<StringToVisibilityConverter>();
        }

        private void BindVehicleNumber(View view, MvxFluentBindingDescriptionSet<TrackerVehicleViewHolder, TrackerVehicleViewModel> bindingSet)
        {
            var tvNumber = view.FindViewById<TextView>(Resource.Id.tracker_item_number);

            bindingSet.Bind(tvNumber)
                .For(c => c.Text)
                .To(vm => vm.Vehicle.Number);

            // The number field's visibility depends on whether MainText is null, not on
            // Vehicle.Number itself.
            bindingSet.Bind(tvNumber)
                .For(c => c.BindVisible())
                .To(vm => vm.MainText)
                .WithConversion<IsNotNullConverter>();

            // The number's text color switches between the TextField and Inactive colors according
            // to HasMaintenancePolicy.
            bindingSet.Bind(tvNumber)
                .For(c => c.BindTextColor())
                .To(vm => vm.HasMaintenancePolicy)
                .WithDictionaryConversion(DictionaryConversionHelper.ForBool(Color.ParseColor(ToolboxColors.TextField), Color.ParseColor(ToolboxColors.Inactive)));
        }

        private void BindTirematicsIndicator(View view, MvxFluentBindingDescriptionSet<TrackerVehicleViewHolder, TrackerVehicleViewModel> bindingSet)
        {
            var ivTirematics = view.FindViewById<ImageView>(Resource.Id.tracker_item_tirematics);

            // The icon is shown or hidden by IsTirematicsEquipped, while its tint is chosen
            // separately below.
            bindingSet.Bind(ivTirematics)
                           .For(c => c.Visibility)
                           .To(vm => vm.IsTirematicsEquipped)
                           .WithConversion<BoolToVisibilityConverter>();

            // This binds to the Drawable object the image view holds when bindings are created.
            // SrcIn tints that drawable's visible pixels with either the Inactive or the
            // TPMSActiveColor color, depending on IsTirematicsMissing.
            bindingSet.Bind(ivTirematics.Drawable)
                .For(c => c.ColorFilter)
                .To(vm => vm.IsTirematicsMissing)
                .WithDictionaryConversion(DictionaryConversionHelper.ForBool(
                    new PorterDuffColorFilter(Color.ParseColor(ToolboxColors.Inactive), PorterDuff.Mode.SrcIn),
                    new PorterDuffColorFilter(Color.ParseColor(ToolboxColors.TPMSActiveColor), PorterDuff.Mode.SrcIn)));
        }

        private void BindCriticalCountControls(View view, MvxFluentBindingDescriptionSet<TrackerVehicleViewHolder, TrackerVehicleViewModel> bindingSet)
        {
            // A single dictionary serves both the label and the count, so the two always switch
            // between the Critical and Inactive colors together.
            var criticalColors = DictionaryConversionHelper.ForBool(Color.ParseColor(ToolboxColors.Critical), Color.ParseColor(ToolboxColors.Inactive));
            var tvCriticalCountLabel = view.FindViewById<TextView>(Resource.Id.critical_label);

            bindingSet.Bind(tvCriticalCountLabel)
                .For(c => c.Text)
                .To(vm => vm.CriticalLabel);

            bindingSet.Bind(tvCriticalCountLabel)
                .For(c => c.BindTextColor())
                .To(vm => vm.HasCriticalConditions)
                .WithDictionaryConversion(criticalColors);

            var tvCriticalCount = view.FindViewById<TextView>(Resource.Id.critical_value);

            bindingSet.Bind(tvCriticalCount)
                .For(c => c.Text)
                .To(vm => vm.CriticalCount);

            bindingSet.Bind(tvCriticalCount)
                .For(c => c.BindTextColor())
                .To(vm => vm.HasCriticalConditions)
                .WithDictionaryConversion(criticalColors);
        }

        private void BindWarningCountControls(View view, MvxFluentBindingDescriptionSet<TrackerVehicleViewHolder, TrackerVehicleViewModel> bindingSet)
        {
            // This mirrors the critical controls, with the Warning color and HasWarningConditions
            // in place of their critical counterparts.
            var warningColors = DictionaryConversionHelper.ForBool(Color.ParseColor(ToolboxColors.Warning), Color.ParseColor(ToolboxColors.Inactive));
            var tvWarningCountLabel = view.FindViewById<TextView>(Resource.Id.warning_label);

            bindingSet.Bind(tvWarningCountLabel)
                .For(c => c.Text)
                .To(vm => vm.WarningLabel);

            bindingSet.Bind(tvWarningCountLabel)
                .For(c => c.BindTextColor())
                .To(vm => vm.HasWarningConditions)
                .WithDictionaryConversion(warningColors);

            var tvWarningCount = view.FindViewById<TextView>(Resource.Id.warning_value);

            bindingSet.Bind(tvWarningCount)
                .For(c => c.Text)
                .To(vm => vm.WarningCount);

            bindingSet.Bind(tvWarningCount)
                .For(c => c.BindTextColor())
                .To(vm => vm.HasWarningConditions)
                .WithDictionaryConversion(warningColors);
        }

        private void BindNeedsPolicy(View view, MvxFluentBindingDescriptionSet<TrackerVehicleViewHolder, TrackerVehicleViewModel> bindingSet)
        {
            var tvNeedsPolicy = view.FindViewById<TextView>(Resource.Id.tvNeedPolicy);

            bindingSet.Bind(tvNeedsPolicy)
                .For(c => c.Text)
                .To(vm => vm.NeedsPolicyLabel);

            // BindHidden hides the label when HasMaintenancePolicy is true and shows it otherwise.
            bindingSet.Bind(tvNeedsPolicy)
                .For(c => c.BindHidden())
                .To(vm => vm.HasMaintenancePolicy);
        }

        private void BindLastInspectionControls(View view, MvxFluentBindingDescriptionSet<TrackerVehicleViewHolder, TrackerVehicleViewModel> bindingSet)
        {
            var labelLastInspection = view.FindViewById<TextView>(Resource.Id.tracker_last_inspection_label);

            bindingSet.Bind(labelLastInspection)
                .For(c => c.Text)
                .To(vm => vm.LastInspectionDateLabel);

            var lastInspectionValue = view.FindViewById<TextView>(Resource.Id.tracker_last_inspection_value);

            bindingSet.Bind(lastInspectionValue)
                .For(c => c.Text)
                .To(vm => vm.LastInspectionDateValue);
        }

        private void BindLastCommunicatedControls(View view, MvxFluentBindingDescriptionSet<TrackerVehicleViewHolder, TrackerVehicleViewModel> bindingSet)
        {
            var llLastCommunicated = view.FindViewById<LinearLayout>(Resource.Id.tracker_last_communicated_panel);

            // The panel uses the same IsTirematicsEquipped flag as the tirematics icon, so the
            // icon and the last-communicated panel appear and disappear together.
            bindingSet.Bind(llLastCommunicated)
                .For(c => c.Visibility)
                .To(vm => vm.IsTirematicsEquipped)
                .WithConversion<BoolToVisibilityConverter>();

            var labelLastCommunicatedDate = view.FindViewById<TextView>(Resource.Id.tracker_last_communicated_data);

            bindingSet.Bind(labelLastCommunicatedDate)
                .For(c => c.Text)
                .To(vm => vm.LastCommunicatedDateLabel);

            var labelLastCommunicatedDateValue = view.FindViewById<TextView>(Resource.Id.tracker_last_communicated_data_value);

            // "--" is passed to InspectionDateTimeToLastSeenConverter as its converter parameter.
            bindingSet.Bind(labelLastCommunicatedDateValue)
                .For(c => c.Text)
                .To(vm => vm.LastCommunicatedDateValue)
                .WithConversion<InspectionDateTimeToLastSeenConverter>("--");
        }

        private void BindVehicleLocation(View view, MvxFluentBindingDescriptionSet<TrackerVehicleViewHolder, TrackerVehicleViewModel> bindingSet)
        {
            var tvLocation = view.FindViewById<TextView>(Resource.Id.tracker_item_location);

            // The location text shows the vehicle's TirematicsVehicleStatus enum value, converted
            // to a string.
            bindingSet.Bind(tvLocation)
                .For(c => c.Text)
                .To(vm => vm.TirematicsVehicleStatus)
                .WithConversion<EnumToStringConverter>();
        }

        /// <summary>
        /// Hands the layout view model to the drawable and then sizes the image view from the
        /// height the drawable estimates for the current layout width and height.
        /// </summary>
        public void SetVehicleLayout(IVehicleLayoutUserControlViewModel viewModel)
        {
            portraitVehicleLayout.SetViewModel(viewModel);

            var layoutParams = vehicleLayoutImageView.LayoutParameters;
            // The estimate is based on the existing LayoutParameters values, which may be the
            // result of an earlier call.
            int estimatedHeight = portraitVehicleLayout.GetEstimatedHeight(layoutParams.Width, layoutParams.Height);           

            // This grows or changes the height only above MinimumHeight. For example, with a
            // minimum of 100 and a current height of 80, an estimate of 150 sets the height to
            // 150.
            if (estimatedHeight > vehicleLayoutImageView.MinimumHeight && estimatedHeight != layoutParams.Height)
            {
                layoutParams.Height = estimatedHeight;
            }
            else if (estimatedHeight < vehicleLayoutImageView.MinimumHeight && vehicleLayoutImageView.MinimumHeight < layoutParams.Height)
            {
                // An estimate below the minimum clamps the height down to the minimum only when
                // the current height is larger. For example, with a minimum of 100 and an estimate
                // of 60, a current height of 200 becomes 100 while a current height of 80 is left
                // unchanged. An estimate exactly equal to the minimum changes nothing.
                layoutParams.Height = vehicleLayoutImageView.MinimumHeight;
            }                        
        }
    }    
}
