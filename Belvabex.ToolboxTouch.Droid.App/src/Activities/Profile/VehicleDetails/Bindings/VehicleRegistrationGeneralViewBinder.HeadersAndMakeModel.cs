/*
 * Binds a vehicle registration activity's section headers and its horsepower, model and maker
 * input rows to the page view model, using an MvvmCross fluent binding set. Each method finds a
 * view by resource id on the shared activity field and adds bindings to the set it is given. These
 * bindings are only descriptions until the set is applied. The model and maker rows share one
 * search command, and a string parameter tells them apart.
 */
using Android.App;
using Belvabex.Common.App.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Profile.VehicleDetails.Bindings
{
    public partial class VehicleRegistrationGeneralViewBinder
    {
        void BindHeaderTitles(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            bindingSet.Bind(activity.FindViewById<InputLineItem_Header>(Resource.Id.generalSectionHeader)).For(x => x.HeaderText).To(vm => vm.GeneralInformationSectionPrompt);
            bindingSet.Bind(activity.FindViewById<InputLineItem_Header>(Resource.Id.purchaseSectionHeader)).For(x => x.HeaderText).To(vm => vm.AutoInflationPrompt);
        }

        void BindHorsePower(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            InputLineItem_EditText hpField = activity.FindViewById<InputLineItem_EditText>(Resource.Id.hpField);
            bindingSet.Bind(hpField).For(x => x.Label).To(vm => vm.HpPrompt);
            bindingSet.Bind(hpField).For(x => x.Value).To(vm => vm.VehicleHP);
            bindingSet.Bind(hpField).For(x => x.Hint).To(vm => vm.Hint);

        }

        void BindModelName(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            InputLineItem_TextView modelField = activity.FindViewById<InputLineItem_TextView>(Resource.Id.modelField);
            bindingSet.Bind(modelField).For(x => x.Label).To(vm => vm.ModelPrompt);
            // Value follows the path SelectedModel.Name, so the row shows the name of whichever
            // model the view model has selected.
            bindingSet.Bind(modelField).For(x => x.Value).To(vm => vm.SelectedModel.Name);

            // A click passes "VehicleModel" to the shared SearchCommand, and the maker row passes
            // "VehicleMaker". That string is the only thing that separates the two rows inside the
            // command.
            bindingSet.Bind(modelField).For(x => x.BindClick()).To(vm => vm.SearchCommand).CommandParameter("VehicleModel");
            // The hint reuses ModelPrompt, so the label and the placeholder show the same text.
            bindingSet.Bind(modelField).For(x => x.Hint).To(vm => vm.ModelPrompt);

        }

        void BindMake(MvxFluentBindingDescriptionSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel> bindingSet)
        {
            InputLineItem_TextView makerField = activity.FindViewById<InputLineItem_TextView>(Resource.Id.makerField);

            bindingSet.Bind(makerField).For(x => x.Label).To(vm => vm.MakerPrompt);
            bindingSet.Bind(makerField).For(x => x.Value).To(vm => vm.SelectedMaker.Name);

            // This uses the same command as the model row, with the "VehicleMaker" parameter.
            bindingSet.Bind(makerField).For(x => x.BindClick()).To(vm => vm.SearchCommand).CommandParameter("VehicleMaker");
            bindingSet.Bind(makerField).For(x => x.Hint).To(vm => vm.MakerPrompt);
        }
    }
}
