/*
 * Wires two selector rows on the vehicle registration page, one for vehicle layout and one for
 * vehicle type, to the page view model with MvvmCross fluent bindings. Each method finds its row
 * in the activity's layout and adds click, label, hint, enabled, value and error bindings to the
 * shared set it receives.
 */
using Android.App;
using Android.Widget;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Profile.VehicleDetails.Bindings
{
    public partial class VehicleRegistrationGeneralViewBinder
    {
        #region Type
        /// <summary>
        /// Tapping the layout row runs the structure command; the row shows the chosen structure
        /// and is disabled while CanChangeVehicleLayout is false.
        /// </summary>
        private void BindLayoutControls(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            var templateSelector = activity.FindViewById<InputLineItem_TextView_Validation>(Resource.Id.VehicleDetailNewVehicleLayout);
            bindingSet.Bind(templateSelector)
                .For(ll => ll.BindClick())
                .To(vm => vm.VehicleDetailsGeneralViewModel.ShowVehicleStructureCommand);

            bindingSet.Bind(templateSelector)
                .For(txtView => txtView.Label)
                .To(vm => vm.Layout);

            bindingSet.Bind(templateSelector)
                .For(txtView => txtView.Enabled)
                .To(vm => vm.CanChangeVehicleLayout);

            bindingSet.Bind(templateSelector)
                .For(txtView => txtView.Value)
                .To(vm => vm.SelectedVehicleStructure);

            // Hint reads the same property as Label, so both show the same text.
            bindingSet.Bind(templateSelector)
                .For(txtView => txtView.Hint)
                .To(vm => vm.Layout);

            // The error comes from the Errors entry keyed by FleetVehicleTypeErrorTag, the same
            // entry the type row reads.
            bindingSet.Bind(templateSelector)
                 .For(txtView => txtView.Error)
                .To(vm => vm.Errors[FleetVehicleTypeErrorTag]);
        }

        /// <summary>
        /// Mirrors BindLayoutControls for the type row, running ShowVehicleTypeCommand on tap and
        /// showing SelectedVehicleTypeName.
        /// </summary>
        private void BindTypeControls(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            var TemplateSelector = activity.FindViewById<InputLineItem_TextView_Validation>(Resource.Id.VehicleDetailNewVehicleTypeSelectorTemplate);
            bindingSet.Bind(TemplateSelector)
                .For(ll => ll.BindClick())
                .To(vm => vm.VehicleDetailsGeneralViewModel.ShowVehicleTypeCommand);

            bindingSet.Bind(TemplateSelector)
                .For(txtView => txtView.Label)
                .To(vm => vm.Type);

            // The same CanChangeVehicleLayout flag enables this row, so both rows lock and unlock
            // together.
            bindingSet.Bind(TemplateSelector)
                .For(txtView => txtView.Enabled)
                .To(vm => vm.CanChangeVehicleLayout);

            bindingSet.Bind(TemplateSelector)
                .For(txtView => txtView.Value)
                .To(vm => vm.SelectedVehicleTypeName);

            bindingSet.Bind(TemplateSelector)
                .For(txtView => txtView.Hint)
                .To(vm => vm.Type);

            bindingSet.Bind(TemplateSelector)
                .For(txtView => txtView.Error)
                .To(vm => vm.Errors[FleetVehicleTypeErrorTag]);
        }
        #endregion
    }
}
