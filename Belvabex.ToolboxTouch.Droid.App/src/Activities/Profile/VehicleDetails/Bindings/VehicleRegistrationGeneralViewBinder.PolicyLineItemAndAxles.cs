/*
 * Connects the vehicle registration activity's fleet policy controls and axle section views to
 * view model properties and commands by adding bindings to a fluent binding set the caller passes
 * in. Each method looks up its views through the shared activity field, so that activity's layout
 * must already be inflated. MvvmCross fluent sets take effect only once applied, so these methods
 * must run before that.
 */
using Android.Widget;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Profile.VehicleDetails.Bindings
{
    public partial class VehicleRegistrationGeneralViewBinder
    {

        private void BindSelectPolicyLineItem(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            LinearLayout fleetPolicyLayout = activity.FindViewById<LinearLayout>(Resource.Id.fleet_policy_layout);
            // The wrapper layout and the switch inside it follow the same visibility flag, one
            // through BindVisible and one through a converter.
            bindingSet.Bind(fleetPolicyLayout).For(layout => layout.BindVisible()).To(vm => vm.IsApplyFleetPolicyControlVisible);

            Switch fleetApplyPolicy = activity.FindViewById<Switch>(Resource.Id.fleet_apply_policy);
            bindingSet.Bind(fleetApplyPolicy).For(x => x.Visibility).To(vm => vm.IsApplyFleetPolicyControlVisible).WithConversion(new BoolToVisibilityConverter());
            bindingSet.Bind(fleetApplyPolicy).For(x => x.Checked).To(vm => vm.IsFleetPolicyRequired);
            // The switch's caption text comes from the view model's ApplyPolicy string.
            bindingSet.Bind(fleetApplyPolicy).For(x => x.Text).To(vm => vm.ApplyPolicy);
            bindingSet.Bind(fleetApplyPolicy).For(x => x.Enabled).To(vm => vm.IsApplyFleetPolicyControlEnabled);

            // The policy selector has its own visibility flag, so it can show or hide
            // independently of the apply switch.
            InputLineItem_TextView fleetPolicy = activity.FindViewById<InputLineItem_TextView>(Resource.Id.fleet_policy_button);
            bindingSet.Bind(fleetPolicy).For(x => x.BindVisible()).To(vm => vm.IsSelectFleetPolicyControlVisible);
            bindingSet.Bind(fleetPolicy).For(x => x.Label).To(vm => vm.PolicyNamePrompt);
            // The row displays SelectedMaintenancePolicyName as its value, with PolicyNameHint as
            // its hint text.
            bindingSet.Bind(fleetPolicy).For(x => x.Value).To(vm => vm.SelectedMaintenancePolicyName);
            bindingSet.Bind(fleetPolicy).For(x => x.Hint).To(vm => vm.PolicyNameHint);

            // Tapping the row runs SelectPolicyCommand.
            bindingSet.Bind(fleetPolicy).For(x => x.BindClick()).To(vm => vm.SelectPolicyCommand);
        }

        /// <summary>
        /// Sets the text of two section headers and fills the axle list.
        /// </summary>
        private void BindAxleDetails(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            InputLineItem_Header viewAxleDetails = activity.FindViewById<InputLineItem_Header>(Resource.Id.view_axle_details);
            bindingSet.Bind(viewAxleDetails).For(txtView => txtView.HeaderText).To(vm => vm.PolicyDetailsLabel);

            InputLineItem_Header axleSection = activity.FindViewById<InputLineItem_Header>(Resource.Id.axle_section);
            bindingSet.Bind(axleSection).For(txtView => txtView.HeaderText).To(vm => vm.AxleSectionPrompt);

            MvxListView axleRecyclerView = activity.FindViewById<MvxListView>(Resource.Id.axle_recyclerview);
            // Each item in AxleInfo becomes one row of the axle list.
            bindingSet.Bind(axleRecyclerView).For(list => list.ItemsSource).To(vm => vm.AxleInfo);
        }
    }
}
