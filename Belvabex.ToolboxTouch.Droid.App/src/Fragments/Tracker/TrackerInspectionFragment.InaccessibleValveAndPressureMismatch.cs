/*
 * Adds MvvmCross fluent bindings to a binding set supplied by the caller, linking the
 * inaccessible-valve checkbox row and the pressure-mismatch text to the
 * TrackerInspectionViewModel. The helpers only register bindings on that set. The caller owns the
 * set and must apply it before any of these bindings take effect.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Controls;
using Belvabex.ToolboxTouch.Droid.App.Views;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Android.Content;
using Android.Net;
using AndroidX.Core.Content;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Java.Util;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    public partial class TrackerInspectionFragment : BaseFragment<TrackerInspectionViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Binds the checkbox row's label, colour, checked state and enabled state.
        /// IsInaccessibleValveEnabled drives both the colour and IsEnabled, so the label's look
        /// follows whether the row can be edited.
        /// </summary>
        private void BindInaccessibleValve(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            var inaccessibleValveLabel = view.FindViewById<InputLineItem_CheckBox>(Resource.Id.inaccessible_valve_label);
            bindingSet.Bind(inaccessibleValveLabel).For(c => c.Label).To(vm => vm.InaccessibleValveLabelText);
            // BoolToColorConverter picks between the primary foreground colour and the secondary
            // text colour, based on the enabled flag.
            bindingSet.Bind(inaccessibleValveLabel).For(c => c.Color).To(vm => vm.IsInaccessibleValveEnabled).WithConversion<BoolToColorConverter>(DictionaryConversionHelper.ForBool(Color.ParseColor(ToolboxColors.PrimaryForeColor), Color.ParseColor(ToolboxColors.SecondaryText)));
            bindingSet.Bind(inaccessibleValveLabel).For(c => c.Checked).To(vm => vm.InaccessibleValve).WithConversion<NullableValueConverter>();
            bindingSet.Bind(inaccessibleValveLabel).For(c => c.IsEnabled).To(vm => vm.IsInaccessibleValveEnabled).WithConversion<NullableValueConverter>();
        }

        private void BindPressureMismatch(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            var pressureMismatchText = view.FindViewById<TextView>(Resource.Id.pressure_mismatch);
            // The text is bound whether or not a mismatch exists. Visibility on the next line
            // decides whether it shows.
            bindingSet.Bind(pressureMismatchText).For(c => c.Text).To(vm => vm.MismatchText);
            // BoolToVisibilityConverter turns HasPressureMismatch into a view visibility, so the
            // message appears only when a mismatch is reported.
            bindingSet.Bind(pressureMismatchText).For(c => c.Visibility).To(vm => vm.HasPressureMismatch).WithConversion<BoolToVisibilityConverter>();
        }
    }
}
