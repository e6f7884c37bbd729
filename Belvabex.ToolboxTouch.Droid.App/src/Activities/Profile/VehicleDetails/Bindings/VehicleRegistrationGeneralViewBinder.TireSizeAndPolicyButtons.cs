/*
 * Wires the vehicle registration page's tire size field and its two policy-creation buttons to the
 * page view model. Each method looks up a custom view by resource id on the activity and adds
 * fluent binding descriptions to the binding set passed in. Those descriptions take effect only
 * once that shared set is applied.
 */
using System.Linq.Expressions;
using Android.App;
using Android.Runtime;
using Android.Views;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.VehicleDetails;
using Belvabex.ToolboxTouch.App.Core;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Profile.VehicleDetails.Bindings
{
    public partial class VehicleRegistrationGeneralViewBinder
    {
        private void BindTireSizeField(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            // The activity's current layout must contain a TireSize view of this type, since the
            // result is used directly in every binding below.
            var input = activity.FindViewById<InputLineItem_TextView_Validation>(Resource.Id.TireSize);

            _ = bindingSet.Bind(input)
                .For(txtView => txtView.Label)
                .To(vm => vm.VehicleDetailsGeneralViewModel.TireSizeText);
            bindingSet.Bind(input)
                .For(lbl => lbl.Hint)
                .To(vm => vm.VehicleDetailsGeneralViewModel.TireSizeText);
            // nameof yields only the last identifier, so the error lookup key is
            // "SelectedFleetVehicleSizeGroup"; a validation message stored under that key shows on
            // the tire size field.
            _ = bindingSet.Bind(input)
                .For(lbl => lbl.Error)
                .To(vm => vm.Errors[nameof(vm.VehicleDetailsGeneralViewModel.SelectedFleetVehicleSizeGroup)]);
            _ = bindingSet.Bind(input)
                .For(lbl => lbl.Value)
                .To(vm => vm.VehicleDetailsGeneralViewModel.SelectedFleetVehicleSizeGroup)
                .WithConversion<FleetVehicleSizeGroupToSizesConverter>();
            // The click is bound on the whole line item view, so a tap anywhere on it runs
            // ShowTireSizesCommand.
            _ = bindingSet.Bind(input)
                .For(layout => layout.BindClick())
                .To(vm => vm.VehicleDetailsGeneralViewModel.ShowTireSizesCommand);
        }

        private void BindCreateVehiclePolicyButton(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            var input = activity.FindViewById<InputLineItem_Button>(Resource.Id.CreateVehiclePolicyButton);

            _ = bindingSet.Bind(input)
                .For(x => x.ButtonText)
                .To(vm => vm.CreateVehiclePolicyPrompt);
            _ = bindingSet.Bind(input)
                .For(x => x.IsEnabled)
                .To(vm => vm.IsCreateVehiclePolicyButtonEnabled);
            _ = bindingSet.Bind(input)
                .For(layout => layout.BindVisible())
                .To(vm => vm.IsCreateVehiclePolicyButtonVisible);
            // The command is bound to the inner Button, while text, enabled state and visibility
            // go to the wrapper; input is dereferenced here, so the layout must contain this id.
            _ = bindingSet.Bind(input.Button)
                .For(x => x.BindClick())
                .To(vm => vm.CreateVehiclePolicyCommand);
        }

        private void BindCreateFleetMaintenancePolicyButton(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            var input = activity.FindViewById<InputLineItem_Button>(Resource.Id.CreateFleetMaintenancePolicyButton);

            // This follows the same split as the vehicle policy button: the click goes to the
            // inner Button, and the text and visibility go to the wrapper. No enabled-state
            // binding is added.
            _ = bindingSet.Bind(input.Button)
                .For(btn => btn.BindClick())
                .To(vm => vm.CreateFleetMaintenancePolicyCommand);
            _ = bindingSet.Bind(input)
                .For(btn => btn.ButtonText)
                .To(vm => vm.CreatePolicyPrompt);
            _ = bindingSet.Bind(input)
                .For(layout => layout.BindVisible())
                .To(vm => vm.IsCreateFleetPolicyButtonVisible);
        }
    }
}
