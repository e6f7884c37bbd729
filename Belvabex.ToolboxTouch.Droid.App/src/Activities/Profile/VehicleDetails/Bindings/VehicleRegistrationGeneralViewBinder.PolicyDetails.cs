/*
 * Part of the vehicle registration binder: it adds bindings for five read-only policy limit lines
 * to the binding set it is given. Each line is an InputLineItem_TextView found through the
 * binder's activity. The Label of each is bound to a label text, and the Value to the matching
 * limit on BaseVehicleRegistrationPageViewModel. The bindings take effect only when the caller
 * applies that set.
 */
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Profile.VehicleDetails.Bindings
{
    public partial class VehicleRegistrationGeneralViewBinder
    {
        /// <summary>
        /// The limits of the policy that applies to the vehicle (the selected maintenance policy,
        /// else the vehicle's own values), one read-only line each.
        /// </summary>
        private void BindPolicyDetails(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            // The views come from the activity's current layout, so the layout must be inflated
            // before this method runs, or FindViewById returns null.
            var warningLimit = activity.FindViewById<InputLineItem_TextView>(Resource.Id.policy_warning_limit);
            bindingSet.Bind(warningLimit).For(x => x.Label).To(vm => vm.WarningLimitLabel);
            // Label and Value are properties of the custom line view, so each line takes two
            // separate bindings.
            bindingSet.Bind(warningLimit).For(x => x.Value).To(vm => vm.WarningLimit);

            var criticalLimit = activity.FindViewById<InputLineItem_TextView>(Resource.Id.policy_critical_limit);
            bindingSet.Bind(criticalLimit).For(x => x.Label).To(vm => vm.CriticalLimitLabel);
            bindingSet.Bind(criticalLimit).For(x => x.Value).To(vm => vm.CriticalLimit);

            var dualPressureMismatch = activity.FindViewById<InputLineItem_TextView>(Resource.Id.policy_dual_pressure_mismatch);
            bindingSet.Bind(dualPressureMismatch).For(x => x.Label).To(vm => vm.DualPressureMismatchLabel);
            // The label property and the value property have different names here:
            // DualPressureMismatchLabel goes with MaxPressureMismatch. Keep the pair together when
            // renaming.
            bindingSet.Bind(dualPressureMismatch).For(x => x.Value).To(vm => vm.MaxPressureMismatch);

            var axlePressureMismatch = activity.FindViewById<InputLineItem_TextView>(Resource.Id.policy_axle_pressure_mismatch);
            bindingSet.Bind(axlePressureMismatch).For(x => x.Label).To(vm => vm.AxlePressureMismatchLabel);
            // Same here: AxlePressureMismatchLabel shows beside PressureDiffAcrossAxle.
            bindingSet.Bind(axlePressureMismatch).For(x => x.Value).To(vm => vm.PressureDiffAcrossAxle);

            var vehicleNotSeen = activity.FindViewById<InputLineItem_TextView>(Resource.Id.policy_vehicle_not_seen);
            bindingSet.Bind(vehicleNotSeen).For(x => x.Label).To(vm => vm.VehicleNotSeenLabel);
            // The vehicle-not-seen line shows NoOfDaysVehicleNotSeen, a count of days.
            bindingSet.Bind(vehicleNotSeen).For(x => x.Value).To(vm => vm.NoOfDaysVehicleNotSeen);
        }
    }
}
