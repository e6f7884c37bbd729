/*
 * Binds three groups of widgets on the vehicle registration page to the view model by adding
 * entries to a fluent binding set that the caller passes in: the TPMS options and switch, the
 * vehicle ID input, and the location picker. Each method finds its views by resource id on the
 * activity and binds several properties of the same control. The bindings take effect when that
 * shared set is applied.
 */
using Android.Widget;

using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Views;

using MvvmCross.Binding.BindingContext;
using Belvabex.Common.App.Core.ViewModels;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Profile.VehicleDetails.Bindings
{
    public partial class VehicleRegistrationGeneralViewBinder
    {
        private void BindTPMS(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            // The options layout and the switch below both follow IsDepotTPMSEnabled, so the whole
            // TPMS section shows or hides together.
            var tpmsOptions = activity.FindViewById<LinearLayout>(Resource.Id.tpmsOptionLayout);
            bindingSet.Bind(tpmsOptions)
                .For(layout => layout.BindVisible())
                .To(vm => vm.IsDepotTPMSEnabled);

            var tpmsEquip = activity.FindViewById<Switch>(Resource.Id.tpmsSwitch);
            bindingSet.Bind(tpmsEquip)
                .For(x => x.Visibility)
                .To(vm => vm.IsDepotTPMSEnabled)
                .WithConversion<BoolToVisibilityConverter>();

            bindingSet.Bind(tpmsEquip)
                .For(x => x.Text)
                .To(vm => vm.Tirematic_Equip);

            // The switch's checked state reflects whether the vehicle is marked as TPMS equipped,
            // while its text comes from a separate view model string.
            bindingSet.Bind(tpmsEquip)
                .For(x => x.Checked)
                .To(vm => vm.Vehicle.IsTirematicsEquipped);
        }

        private void BindVehicleIdControls(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            var _idControl = activity.FindViewById<InputLineItem_EditText>(Resource.Id.vehicleIdNumber);

            // Label and Hint are both bound to VehicleID, so the same text serves as the caption
            // and as the empty-field placeholder.
            bindingSet.Bind(_idControl)
                .For(txtView => txtView.Label)
                .To(vm => vm.VehicleID);

            // The shown value is the formatted ID rather than a raw vehicle property.
            bindingSet.Bind(_idControl)
                .For(editTxt => editTxt.Value)
                .To(vm => vm.FormattedVehicleId);

            bindingSet.Bind(_idControl)
                .For(editTxt => editTxt.Hint)
                .To(vm => vm.VehicleID);

            // binding for errors
            bindingSet.Bind(_idControl)
                .For(editTxt => editTxt.Error)
                .To(vm => vm.Errors[NumberErrorTag]);
        }

        private void BindLocationControls(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            var control = activity.FindViewById<InputLineItem_TextView_Validation>(Resource.Id.vehicleLocation);
            // Tapping the location control runs SearchCommand with "Depot" as its parameter, and
            // the chosen depot's display name then appears as the value.
            bindingSet.Bind(control)
                .For(ll => ll.BindClick())
                .To(vm => vm.SearchCommand)
                .CommandParameter("Depot");

            bindingSet.Bind(control)
               .For(txtView => txtView.Label)
               .To(vm => vm.Location);

            bindingSet.Bind(control)
               .For(txtView => txtView.Value)
               .To(vm => vm.SelectedDepot.DisplayName);

            bindingSet.Bind(control)
               .For(txtView => txtView.Hint)
               .To(vm => vm.Location);

            // The error text is looked up in Errors under LocationErrorTag, in the same way the ID
            // field uses NumberErrorTag.
            bindingSet.Bind(control)
                .For(txtView => txtView.Error)
                .To(vm => vm.Errors[LocationErrorTag]);
        }
    }
}
