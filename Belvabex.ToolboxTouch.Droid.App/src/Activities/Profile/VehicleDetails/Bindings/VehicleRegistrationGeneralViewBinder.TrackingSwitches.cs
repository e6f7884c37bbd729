/*
 * Binds the tracking section of the vehicle registration page to its view model through an
 * MvvmCross fluent binding set. It covers the hour and mileage tracking switches, the mileage
 * error text, a spacer view and the spare tire checkbox. The hour layout, both switches and the
 * spacer all show or hide on IsUserTrackByHourVisible. The views are found with FindViewById on
 * the shared activity, so its layout must already be inflated. The bindings only take effect once
 * the caller applies the set.
 */
using AndroidX.ViewPager2.Widget;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Profile.VehicleDetails.Bindings
{
    public partial class VehicleRegistrationGeneralViewBinder
    {
        private void BindTrackByHours(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            bindingSet.Bind(activity.FindViewById<Android.Widget.LinearLayout>(Resource.Id.trackByHoursLinearLayout))
                       .For(layout => layout.Visibility)
                       .To(vm => vm.IsUserTrackByHourVisible)
                                   .WithConversion<BoolToVisibilityConverter>();

            bindingSet.Bind(activity.FindViewById<Android.Widget.Switch>(Resource.Id.trackByHoursSwitch))
                                            .For(s => s.Visibility)
                                .To(vm => vm.IsUserTrackByHourVisible)
                                            .WithConversion<BoolToVisibilityConverter>();

            // The label text comes from the view model's TrackByHours property, but the checked
            // state below binds to Vehicle.TrackByHours, so the two read from different objects.
            bindingSet.Bind(activity.FindViewById<Android.Widget.Switch>(Resource.Id.trackByHoursSwitch))
                                            .For(s => s.Text)
                                            .To(vm => vm.TrackByHours);
            bindingSet.Bind(activity.FindViewById<Android.Widget.Switch>(Resource.Id.trackByHoursSwitch))
                                            .For(s => s.Checked)
                                            .To(vm => vm.Vehicle.TrackByHours);

            // The mileage switch's visibility follows the hours flag, IsUserTrackByHourVisible, so
            // both switches appear and disappear together.
            bindingSet.Bind(activity.FindViewById<Android.Widget.Switch>(Resource.Id.trackByMileageSwitch))
                            .For(s => s.Visibility)
                            .To(vm => vm.IsUserTrackByHourVisible)
                                        .WithConversion<BoolToVisibilityConverter>();

            bindingSet.Bind(activity.FindViewById<Android.Widget.Switch>(Resource.Id.trackByMileageSwitch))
                                            .For(s => s.Text)
                                            .To(vm => vm.TrackByMileage);

            bindingSet.Bind(activity.FindViewById<Android.Widget.Switch>(Resource.Id.trackByMileageSwitch))
                                            .For(s => s.Checked)
                                            .To(vm => vm.Vehicle.TrackByMileage);

            // The error entry is looked up in vm.Errors using the value of vm.TrackByMileage as
            // its key.
            bindingSet.Bind(activity.FindViewById<Android.Widget.TextView>(Resource.Id.trackByMileageErrors))
                                            .For(s => s.Text)
                                            .To(vm => vm.Errors[vm.TrackByMileage]);

            // Visibility reads the same Errors entry as the text above, so the text and its
            // visibility always refer to the same key.
            bindingSet.Bind(activity.FindViewById<Android.Widget.TextView>(Resource.Id.trackByMileageErrors))
                                            .For(s => s.Visibility)
                           .To(vm => vm.Errors[vm.TrackByMileage])
                           .WithConversion<IsStringNullOrEmptyInverseGoneConverter>();


            // The spacer view follows the same flag as the tracking switches, so it is present
            // exactly when they are.
            bindingSet.Bind(activity.FindViewById<Android.Views.View>(Resource.Id.EmptyMetricView))
                          .For(v => v.Visibility)
                          .To(vm => vm.IsUserTrackByHourVisible)
                          .WithConversion<BoolToVisibilityConverter>();
            // The checkbox is looked up once and reused for its three bindings below.
            var allowSpareTireCheckbox = activity.FindViewById<InputLineItem_CheckBox>(Resource.Id.AllowSpareTireCheckbox);

            //Spare Tire Restrictions
            bindingSet.Bind(allowSpareTireCheckbox)
                          .For(c => c.Label)
                          .To(vm => vm.ShowSpareTireLabel);

            // Checked goes through NullableValueConverter rather than binding AllowSpareTracking
            // directly.
            bindingSet.Bind(allowSpareTireCheckbox)
                          .For(c => c.Checked)
                          .To(vm => vm.AllowSpareTracking).WithConversion<NullableValueConverter>();

            // The checkbox's visibility depends only on the fleet setting
            // IsSpareTireEnabledOnFleet, not on the tracking-hours flag used above.
            bindingSet.Bind(allowSpareTireCheckbox)
                          .For(c => c.Visibility)
                          .To(vm => vm.IsSpareTireEnabledOnFleet)
                          .WithConversion<BoolToVisibilityConverter>();
        }
    }
}
