/*
 * Wires the casing section of the untracked inspection details screen to its view model through
 * MvvmCross fluent bindings. One method looks up each control by resource id in the given view and
 * adds text, checked, hint, error and click bindings to a binding set supplied by the caller. It
 * must therefore run after the layout is inflated and before that set is applied. Edit fields and
 * the checkbox feed user input back to view model properties, and two labels act as buttons that
 * run view model commands.
 */
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    public partial class UntrackedInspectionDetailsFragment : BaseFragment<UntrackedInspectionDetailsViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Takes the inflated fragment view and the fragment's binding set, and only adds bindings
        /// to that set. Every resource id used here must belong to the inflated layout.
        /// </summary>
        private void BindCasingDetailsInfo(View view, MvxFluentBindingDescriptionSet<UntrackedInspectionDetailsFragment, UntrackedInspectionDetailsViewModel> bindingSet)
        {
            bindingSet
                .Bind(view.FindViewById<TextView>(Resource.Id.txt_warningTextView))
                .For(c => c.Text)
                .To(vm => vm.CasingLabel);
            // The product-name label shows the chosen casing through EmptyValueConverter and,
            // through the next binding, opens casing selection when tapped.
            bindingSet
                .Bind(view.FindViewById<TextView>(Resource.Id.txt_dotAndPartNumber))
                .For(c => c.Text)
                .To(vm => vm.SelectedCasingProductName)
                .WithConversion(new ToolboxTouch.App.Core.Converters.EmptyValueConverter());
            bindingSet
                .Bind(view.FindViewById<TextView>(Resource.Id.txt_dotAndPartNumber))
                .For(c => c.BindClick())
                .To(vm => vm.SelectCasingCommand);
            bindingSet
                .Bind(view.FindViewById<TextView>(Resource.Id.txt_retreadedField))
                .For(control => control.Text)
                .To(vm => vm.RetreadText);
            // Because Checked is bound, toggling the checkbox updates IsRetreadOn.
            bindingSet
                .Bind(view.FindViewById<CheckBox>(Resource.Id.checkBox_retreadedField))
                .For(c => c.Checked)
                .To(vm => vm.IsRetreadOn);
            bindingSet
                .Bind(view.FindViewById<TextView>(Resource.Id.txt_numRetreads))
                .For(control => control.Text)
                .To(vm => vm.TimesRetreadText);
            // The service-life field is looked up once and reused for three bindings: its typed
            // text, its hint, and a validation message from the Errors entry keyed StrLife, which
            // Android shows as the field's error indicator.
            var strlife_control = view.FindViewById<EditText>(Resource.Id.input_strLife);
            bindingSet
                .Bind(strlife_control)
                .For(control => control.Text)
                .To(vm => vm.StrLife);
            bindingSet
                .Bind(strlife_control)
                .For(control => control.Hint)
                .To(vm => vm.PlaceHolderText);
            bindingSet
                .Bind(strlife_control)
                .For(control => control.Error)
                .To(vm => vm.Errors["StrLife"]);

            bindingSet
                .Bind(view.FindViewById<TextView>(Resource.Id.txt_retreadedField))
                .For(control => control.Text)
                .To(vm => vm.RetreadText);

            // This uses the same label-as-button pattern as the casing name. Its error comes from
            // the key UntrackedInspectionDetail.FleetRetreadId, so that key must match what the
            // view model writes into Errors.
            var btnRetreadProduct = view.FindViewById<TextView>(Resource.Id.txt_retreadProduct);
            bindingSet
                .Bind(btnRetreadProduct)
                .For(control => control.Text)
                .To(vm => vm.SelectedRetreadProductName)
                .WithConversion(new ToolboxTouch.App.Core.Converters.EmptyValueConverter());
            bindingSet
                .Bind(btnRetreadProduct)
                .For(control => control.BindClick())
                .To(vm => vm.SelectRetreadProductCommand);
            bindingSet
                .Bind(btnRetreadProduct)
                .For(control => control.Error)
                .To(vm => vm.Errors["UntrackedInspectionDetail.FleetRetreadId"]);
            bindingSet
                .Bind(view.FindViewById<TextView>(Resource.Id.txt_serialName))
                .For(control => control.Text)
                .To(vm => vm.SerialLabel);

            // Serial entry shares the PlaceHolderText hint with the service-life field, so
            // changing that property changes both hints.
            var serialnumber_control = view.FindViewById<EditText>(Resource.Id.input_serialNumber);
            bindingSet
                .Bind(serialnumber_control)
                .For(control => control.Text)
                .To(vm => vm.SerialNumber);
            bindingSet
                .Bind(serialnumber_control)
                .For(control => control.Hint)
                .To(vm => vm.PlaceHolderText);
        }
    }
}
