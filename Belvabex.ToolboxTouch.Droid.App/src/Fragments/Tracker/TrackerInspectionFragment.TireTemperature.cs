/*
 * Wires a cool and a hot tire-temperature toggle button in the inspection layout to the view model
 * through an MvvmCross fluent binding set. Both buttons route clicks to one shared toggle command,
 * while each button's label, checked state and background follow its own view-model properties.
 */
using Android.Annotation;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Bindings;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Google.Android.Material.Dialog;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Color.Platforms.Android;
using PCLStorage;
using System.IO;
using MvvmCross.Platforms.Android.Binding;
using static Android.Views.View;
using Path = System.IO.Path;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    [MvxFragmentPresentation(
        null,
        Resource.Id.content_frame,
        true)]
    public partial class TrackerInspectionFragment : BaseFragment<TrackerInspectionViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Only adds bindings to the caller's set, so nothing takes effect until the caller applies
        /// that set after this method returns.
        /// </summary>
        private void BindTireTemperatureControls(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            var TRCoolButton = view.FindViewById<ToggleButton>(Resource.Id.toggleTrCool);
            // The hot button binds this same command, so a click on either button runs identical
            // view-model logic.
            bindingSet.Bind(TRCoolButton)
              .For(c => c.BindClick())
              .To(vm => vm.ToggleTireTemperatureCommand);
            // TextOn and TextOff get the same value, so the label stays the same whether the
            // button is checked or not.
            bindingSet.Bind(TRCoolButton)
              .For(c => c.TextOn)
              .To(vm => vm.TireTemperatureCoolText);
            bindingSet.Bind(TRCoolButton)
              .For(c => c.TextOff)
              .To(vm => vm.TireTemperatureCoolText);
            // Checked follows the view model, so the button's visible state comes from
            // IsTireTemperatureCool after each update.
            bindingSet.Bind(TRCoolButton)
             .For(c => c.Checked)
             .To(vm => vm.IsTireTemperatureCool);
            // The bool picks a drawable, for example true gives chk_on_btn_selected and false
            // gives chk_on_btn_not_selected.
            bindingSet.Bind(TRCoolButton)
             .For(c => c.BindDrawableId())
             .To(vm => vm.IsTireTemperatureCool)
             .WithDictionaryConversion(DictionaryConversionHelper.ForBool(Resource.Drawable.chk_on_btn_selected, Resource.Drawable.chk_on_btn_not_selected));


            // Mirrors the cool button's bindings but reads the hot text and IsTireTemperatureHot.
            var TRHotButton = view.FindViewById<ToggleButton>(Resource.Id.toggleTrHot);
            bindingSet.Bind(TRHotButton)
              .For(c => c.BindClick())
              .To(vm => vm.ToggleTireTemperatureCommand);
            bindingSet.Bind(TRHotButton)
              .For(c => c.TextOn)
              .To(vm => vm.TireTemperatureHotText);
            bindingSet.Bind(TRHotButton)
              .For(c => c.TextOff)
              .To(vm => vm.TireTemperatureHotText);
            bindingSet.Bind(TRHotButton)
             .For(c => c.Checked)
             .To(vm => vm.IsTireTemperatureHot);
            bindingSet.Bind(TRHotButton)
             .For(c => c.BindDrawableId())
             .To(vm => vm.IsTireTemperatureHot)
             .WithDictionaryConversion(DictionaryConversionHelper.ForBool(Resource.Drawable.chk_on_btn_selected, Resource.Drawable.chk_on_btn_not_selected));
        }
    }
}
