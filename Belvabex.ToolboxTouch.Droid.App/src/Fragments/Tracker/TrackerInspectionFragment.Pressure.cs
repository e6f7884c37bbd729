/*
 * Binds the tire-pressure section of the tracker inspection screen to its view model. It covers
 * two input rows: a read-only text row that shows the last reading and an editable row for the
 * fitment pressure. Each control property is added to the caller's MvvmCross binding set, and
 * takes effect only when that set is applied. Both rows share the pressure label and the lock-icon
 * text.
 */
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Activities;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views;
using Google.Android.Material.Snackbar;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Exceptions;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Xamarin.Essentials;
using static Android.Views.View;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    public partial class TrackerInspectionFragment : BaseFragment<TrackerInspectionViewModel>, IHandleBackNavigation
    {
    /// <summary>
    /// Adds the pressure bindings to the given set. The view must already be inflated, because both
    /// controls are looked up from it by resource id.
    /// </summary>
    private void BindPressure(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
    {
        // The read-only row shows the previous reading, with the view model's LastLabel as its
        // hint.
        var InputLineItem_TextView_PressureLub = view.FindViewById<InputLineItem_TextView>(Resource.Id.InputLineItem_TextView_PressureLub);
        bindingSet.Bind(InputLineItem_TextView_PressureLub)
                .For(c => c.Label)
                .To(vm => vm.PressureLabel);

        bindingSet.Bind(InputLineItem_TextView_PressureLub)
                .For(c => c.Hint)
                .To(vm => vm.LastLabel);

        // The row's visibility comes from IsPressureLastVisible through the converter.
        bindingSet.Bind(InputLineItem_TextView_PressureLub)
                .For(c => c.Visibility)
                .To(vm => vm.IsPressureLastVisible)
                .WithConversion<BoolToVisibilityToInvisibilityConverter>();       
        
        // IsTireMaticsEquippedVehicle drives this icon's visibility through a bool-to-ViewStates
        // dictionary. The editable row's ShowFontAwesomeValueIcon is bound to the same flag.
        bindingSet.Bind(InputLineItem_TextView_PressureLub.FontAwesomeValueIcon)
                .For(c => c.Visibility)
                .To(vm => vm.IsTireMaticsEquippedVehicle)
                .WithDictionaryConversion(DictionaryConversionHelper.ForBool(ViewStates.Invisible, ViewStates.Visible))
                ;
        bindingSet.Bind(InputLineItem_TextView_PressureLub)
            .For(c => c.FontAwesomeValueIconText)
            .To(vm => vm.PressureLockIcon)
            ;


        // The editable row holds the fitment pressure that the user enters.
        var InputLineItem_EditText_PressureLub = view.FindViewById<InputLineItem_EditText>(Resource.Id.InputLineItem_EditText_PressureLub);

        bindingSet.Bind(InputLineItem_EditText_PressureLub)
                .For(c => c.Label)
                .To(vm => vm.PressureLabel);

        // FitmentPressure is a double in the view model and is converted to and from text. The
        // CultureInfo binding below gives the control the same user culture.
        bindingSet.Bind(InputLineItem_EditText_PressureLub)
                .For(c => c.Value)
                .To(vm => vm.FitmentPressure)
                .WithConversion<DoubleToStringUserCultureConverter>();

        bindingSet.Bind(InputLineItem_EditText_PressureLub)
                .For(c => c.Hint)
                .To(vm => vm.Watermark_PressureStr);

        // The nameof key keeps this error lookup tied to the FitmentPressure property, so that
        // property's validation messages appear on this field.
        bindingSet.Bind(InputLineItem_EditText_PressureLub)
            .For(c => c.Error)
            .To(vm => vm.Errors[nameof(vm.FitmentPressure)]);

        bindingSet.Bind(InputLineItem_EditText_PressureLub)
            .For(c => c.Color)
            .To(vm => vm.PressureCondition)
            .WithConversion<InspectionConditionsToColorConverter>();

        bindingSet.Bind(InputLineItem_EditText_PressureLub)
            .For(c => c.IsEnabled)
            .To(vm => vm.IsPressureTextFieldEnabled);

        // The keyboard input type follows the selected PressureUnit, so changing the unit changes
        // the keyboard.
        bindingSet.Bind(InputLineItem_EditText_PressureLub)
            .For(c => c.InputTypeFlag)
            .To(vm => vm.PressureUnit).WithConversion<PressureUnitKeyboardConverter>()
            ;

        bindingSet.Bind(InputLineItem_EditText_PressureLub)
           .For(c => c.CultureInfo)
           .To(vm => vm.UserCultureInfo)
           ;

        bindingSet.Bind(InputLineItem_EditText_PressureLub)
           .For(c => c.ShowFontAwesomeValueIcon)
           .To(vm => vm.IsTireMaticsEquippedVehicle)
           ;

        bindingSet.Bind(InputLineItem_EditText_PressureLub)
            .For(c => c.FontAwesomeValueIconText)
            .To(vm => vm.PressureLockIcon);

        // Tapping the value icon runs PressureLockCommand. The icon's glyph comes from
        // PressureLockIcon, the same text shown on the read-only row.
        bindingSet.Bind(InputLineItem_EditText_PressureLub.FontAwesomeValueIcon)
                .For(c => c.BindClick())
                .To(vm => vm.PressureLockCommand)
                ;


        // The label icon is shown according to IsPressureFromTirematics, and its glyph comes from
        // TirematicsPressureFontAwesomeIcon.
        bindingSet.Bind(InputLineItem_EditText_PressureLub)
           .For(x => x.ShowFontAwesomeLabelIcon)
           .To(vm => vm.IsPressureFromTirematics)
           ;
        bindingSet.Bind(InputLineItem_EditText_PressureLub)
           .For(x => x.FontAwesomeLabelIconText)
           .To(vm => vm.TirematicsPressureFontAwesomeIcon);

    }
    }
}
