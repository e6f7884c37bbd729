/*
 * Binds the second tread-depth row of the tracker inspection screen to its view model. It covers a
 * text row that shows the last-value hint and an editable row for FitmentRTD2. BindRtd2 only adds
 * bindings to the set it receives, so `view` must already hold both row ids. The caller must apply
 * the set afterwards for the bindings to take effect.
 */
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Activities;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Tracker;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Services;
using Belvabex.ToolboxTouch.Droid.App.Views;
using Belvabex.Common.App.Core;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using Plugin.CurrentActivity;
using Plugin.DeviceInfo;
using Application = Android.App.Application;
using AView = Android.Views.View;
using Orientation = Android.Content.Res.Orientation;
using Size = Android.Util.Size;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    public partial class TrackerInspectionFragment : BaseFragment<TrackerInspectionViewModel>, IHandleBackNavigation
    {
        private void BindRtd2(AView view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            // This row shares TreadDepthTwoLabel with the editable row below and shows LastLabel
            // as its hint.
            var rtd2TreadDepthLabelInputLineItem = view.FindViewById<InputLineItem_TextView>(Resource.Id.rtd2InspectionDepthLabelInputLineItem);
            bindingSet.Bind(rtd2TreadDepthLabelInputLineItem).For(c => c.Label).To(vm => vm.TreadDepthTwoLabel);
            bindingSet.Bind(rtd2TreadDepthLabelInputLineItem).For(c => c.Hint).To(vm => vm.LastLabel);
            // Visibility is an Android enum, so the bool IsRtd2LastVisible goes through a
            // converter rather than being bound directly.
            bindingSet.Bind(rtd2TreadDepthLabelInputLineItem).For(c => c.Visibility).To(vm => vm.IsRtd2LastVisible).WithConversion<BoolToVisibilityToInvisibilityConverter>();

            var inspectionDepthInputLineItem = view.FindViewById<InputLineItem_EditText>(Resource.Id.rtd2InspectionDepthInputLineItem);
            bindingSet.Bind(inspectionDepthInputLineItem).For(c => c.Label).To(vm => vm.TreadDepthTwoLabel);
            // FitmentRTD2 is a double, so a converter turns it into the row's text Value.
            bindingSet.Bind(inspectionDepthInputLineItem).For(c => c.Value).To(vm => vm.FitmentRTD2).WithConversion<DoubleToStringUserCultureConverter>();
            bindingSet.Bind(inspectionDepthInputLineItem).For(c => c.Hint).To(vm => vm.Watermark_RTD2Str);
            // The row colour follows the tread depth condition.
            bindingSet.Bind(inspectionDepthInputLineItem).For(c => c.Color).To(vm => vm.TreadDepthConditionRtd2).WithConversion<InspectionConditionsToColorConverter>();
            // The keyboard input type is derived from TreadDepthUnit.
            bindingSet.Bind(inspectionDepthInputLineItem).For(c => c.InputTypeFlag).To(vm => vm.TreadDepthUnit).WithConversion<TreadDepthUnitKeyboardConverter>();
            bindingSet.Bind(inspectionDepthInputLineItem).For(c => c.CultureInfo).To(vm => vm.UserCultureInfo);
            bindingSet.Bind(inspectionDepthInputLineItem).For(c => c.CultureInfo).To(vm => vm.UserCultureInfo);
            // The Errors key is a literal string that matches the property name, so renaming
            // FitmentRTD2 means updating this key too.
            bindingSet.Bind(inspectionDepthInputLineItem).For(c => c.Error).To(vm => vm.Errors["FitmentRTD2"]);
            // Editing is allowed only while CanInputValues is true.
            bindingSet.Bind(inspectionDepthInputLineItem).For(c => c.IsEnabled).To(vm => vm.CanInputValues);
        }
    }
}
