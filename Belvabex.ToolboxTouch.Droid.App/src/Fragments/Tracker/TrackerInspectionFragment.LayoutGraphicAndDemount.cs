/*
 * Builds and binds two parts of the tracker inspection screen: the vehicle layout graphic and the
 * demount toggle. BindLayoutGraphic creates a landscape grid view from the view model's vehicle
 * layout view model, sizes and renders it, puts it in its section and opens a larger dialog when
 * it is clicked. BindDemountButton ties the demount container, button and mount label to view
 * model state. Both methods only add entries to the caller's binding set, so none of these
 * bindings act until that set is applied.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Activities;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout;
using Google.Android.Material.AppBar;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using Android.Content.PM;
using AndroidX.RecyclerView.Widget;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.Common.App.Core.ViewModels;
using Math = System.Math;
using AndroidX.Lifecycle;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    public partial class TrackerInspectionFragment : BaseFragment<TrackerInspectionViewModel>, IHandleBackNavigation
    {
        private void BindLayoutGraphic(View view, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            var vehicleLayoutSection = view.FindViewById<LinearLayout>(Resource.Id.vehicle_layout);

            // The cast throws if VehicleLayoutViewModel is not a
            // VehicleLayoutUserControlViewModel.
            vehicleLayout = new LandscapeVehicleLayoutGridView((Belvabex.Common.App.Core.ViewModels.VehicleLayoutUserControlViewModel)ViewModel.VehicleLayoutViewModel, this.Context);

            int defaultVehicleHeight = DimensionHelper.ScaleDevicePixelsToPixelsForDevice(150);
            // For example, a 2000 px tall screen gives 400 px, and the minimum height becomes the
            // larger of that and 150 scaled by the device helper.
            int screenHeightQuaterSize = Convert.ToInt32(Android.App.Application.Context.Resources.DisplayMetrics.HeightPixels * 0.2);
            vehicleLayout.SetMinimumHeight(Math.Max(screenHeightQuaterSize, defaultVehicleHeight));
            // For example, a 1080 px wide screen gives a minimum width of 864 px.
            vehicleLayout.SetMinimumWidth(Convert.ToInt32(Android.App.Application.Context.Resources.DisplayMetrics.WidthPixels * 0.8));

            // Rendering happens before the view is added to the section.
            vehicleLayout.RenderLayout();

            // Index 0 places the graphic ahead of the section's other children.
            vehicleLayoutSection.AddView(vehicleLayout, 0);
            vehicleLayout.Click += ShowLargeVehicleLayoutDialog;

            // When IsSpareTire is true the whole section is hidden and the spare-tire label below
            // is shown in its place.
            bindingSet.Bind(vehicleLayoutSection).For(layout => layout.Visibility)
                .To(vm => vm.IsSpareTire).WithConversion<BooleanInverseVisibilityConverter>();

            var spareTireLabel = view.FindViewById<TextView>(Resource.Id.spare_tire_lbl);

            bindingSet.Bind(spareTireLabel).For(view => view.Visibility)
                   .To(vm => vm.IsSpareTire)
                   .WithConversion<BoolToVisibilityConverter>();

            bindingSet.Bind(spareTireLabel)
                .For(view => view.Text)
                .To(vm => vm.SpareLabel);
        }

        private void BindDemountButton(View view, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            var demountToggleContainer = view.FindViewById<LinearLayout>(Resource.Id.demount_toggle_container);

            bindingSet.Bind(demountToggleContainer)
                .For(container => container.Visibility)
                .To(vm => vm.IsDemountVisible)
                .WithConversion<BoolToVisibilityConverter>();

            var demountToggle = view.FindViewById<Button>(Resource.Id.demountSwitch);

            bindingSet.Bind(demountToggle)
                .For(button => button.Text)
                .To(vm => vm.DemountButtonText);

            bindingSet.Bind(demountToggle)
                .For(button => button.BindClick())
                .To(vm => vm.DemountToggleCommand);

            // Selected follows IsDemount, so the button's selected state matches the demount
            // state.
            bindingSet.Bind(demountToggle)
                .For(button => button.Selected)
                .To(vm => vm.IsDemount);

            var mountLabel = view.FindViewById<View>(Resource.Id.tvMountLbl);

            // The mount label is shown or hidden by the same IsDemountVisible value as the
            // container.
            bindingSet.Bind(mountLabel)
                .For(button => button.BindVisible())
                .To(vm => vm.IsDemountVisible);
        }

    }
}
