/*
 * Connects the tread depth section of the untracked inspection details screen to its view model
 * through MvvmCross fluent bindings. BindDepthInfo finds views inside the given inflated view and
 * adds bindings to the supplied binding set. It only registers them, so the caller must apply the
 * set before any of them take effect. Four editable depth fields each get text, hint, colour and
 * error bindings. Two layout groups follow the multiple mounting position flag, and a checkbox
 * tracks the regrooved state.
 */
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using MvvmCross.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    public partial class UntrackedInspectionDetailsFragment : BaseFragment<UntrackedInspectionDetailsViewModel>, Interfaces.IHandleBackNavigation
    {
        /// <summary>
        /// Expects view to be the inflated layout that holds every resource id looked up below,
        /// since each binding targets a view found there.
        /// </summary>
        void BindDepthInfo(View view, MvxFluentBindingDescriptionSet<UntrackedInspectionDetailsFragment, UntrackedInspectionDetailsViewModel> bindingSet)
        {
            // OneWay, so visibility only flows from the view model to the group, with the flag
            // turned into a View visibility value by the converter.
            bindingSet.Bind(view.FindViewById<AndroidX.ConstraintLayout.Widget.Group>(Resource.Id.groupRTDLayout))
                    .For(c => c.Visibility)
                    .To(vm => vm.IsMultipleMountingPositionSelected)
                    .WithConversion<Converters.BoolToVisibilityConverter>()
                    .OneWay();

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.txtDepthText))
                    .For(c => c.Text)
                    .To(vm => vm.DepthText);

            // No mode is given, so MvvmCross's default applies and text typed by the user is
            // written back into StrRTD1, which is held as a string rather than a number.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD1))
                    .For(c => c.Text)
                    .To(vm => vm.StrRTD1);

            // All four depth fields show the same PlaceHolderText hint.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD1))
                    .For(c => c.Hint)
                    .To(vm => vm.PlaceHolderText);

            // The condition for this depth is turned into a text colour, so the digits change
            // colour as the view model reevaluates the reading.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD1))
                    .For(c => c.CurrentTextColor)
                    .To(vm => vm.TreadDepthConditionRTD1)
                    .WithConversion<Converters.InspectionConditionsToColorConverter>();

            // The Errors key is built with nameof, so it stays equal to the property name;
            // validation must store messages under that same key for them to show on the field.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD1))
                    .For(c => c.Error)
                    .To(vm => vm.Errors[nameof(vm.StrRTD1)]);

            // Second depth field, bound the same four ways as the first but to its own RTD2
            // properties.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD2))
               .For(c => c.Text)
               .To(vm => vm.StrRTD2);

            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD2))
               .For(c => c.Hint)
               .To(vm => vm.PlaceHolderText);

            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD2))
                   .For(c => c.CurrentTextColor)
                   .To(vm => vm.TreadDepthConditionRTD2)
                   .WithConversion<Converters.InspectionConditionsToColorConverter>();

            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD2))
                    .For(c => c.Error)
                    .To(vm => vm.Errors[nameof(vm.StrRTD2)]);

            // Third depth field, same pattern with the RTD3 properties.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD3))
              .For(c => c.Text)
              .To(vm => vm.StrRTD3);

            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD3))
               .For(c => c.Hint)
               .To(vm => vm.PlaceHolderText);

            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD3))
                   .For(c => c.CurrentTextColor)
                   .To(vm => vm.TreadDepthConditionRTD3)
                   .WithConversion<Converters.InspectionConditionsToColorConverter>();

            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD3))
                    .For(c => c.Error)
                    .To(vm => vm.Errors[nameof(vm.StrRTD3)]);

            // Fourth depth field, same pattern with the RTD4 properties.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD4))
              .For(c => c.Text)
              .To(vm => vm.StrRTD4);

            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD4))
               .For(c => c.Hint)
               .To(vm => vm.PlaceHolderText);

            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD4))
                   .For(c => c.CurrentTextColor)
                   .To(vm => vm.TreadDepthConditionRTD4)
                   .WithConversion<Converters.InspectionConditionsToColorConverter>();

            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.txtEditableRTD4))
                    .For(c => c.Error)
                    .To(vm => vm.Errors[nameof(vm.StrRTD4)]);

            // Bound to the same flag and converter as groupRTDLayout, so both groups appear and
            // disappear together.
            bindingSet.Bind(view.FindViewById<AndroidX.ConstraintLayout.Widget.Group>(Resource.Id.groupDepthLayout))
                   .For(c => c.Visibility)
                   .To(vm => vm.IsMultipleMountingPositionSelected)
                   .WithConversion<Converters.BoolToVisibilityConverter>()
                   .OneWay();

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.txtTreadDepthText))
                  .For(c => c.Text)
                  .To(vm => vm.IsRegroovedText);

            // Binds through the nested UntrackedInspectionDetail, so toggling the checkbox sets
            // IsRegrooved on that object, not on the view model itself.
            bindingSet.Bind(view.FindViewById<CheckBox>(Resource.Id.chkRegrooved))
                .For(c => c.Checked)
                .To(vm => vm.UntrackedInspectionDetail.IsRegrooved);
        }
    }
}
