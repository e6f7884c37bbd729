/*
 * Binds the RTD1 row of the tracker inspection screen to its view model through a fluent binding
 * set that the caller supplies. It finds two views in the layout: a display item for the last
 * value and an editable item for the current FitmentRTD1 value. Each view property is tied to a
 * view model property, some through converters. The bindings are only registered here and take
 * effect when the caller applies the set.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Android.Widget.Helpers;
using AndroidX.Core.Graphics;
using AndroidX.RecyclerView.Widget;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Activities;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views;
using Google.Android.Material.AppBar;
using Google.Android.Material.Button;
using Google.Android.Material.Card;
using Google.Android.Material.Tabs;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    public partial class TrackerInspectionFragment : BaseFragment<TrackerInspectionViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// The view passed in must be the inflated layout that holds both the etRTD1Last and etRTD1
        /// ids.
        /// </summary>
        private void BindRtd1(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            InputLineItem_TextView tvRTD1Last = view.FindViewById<InputLineItem_TextView>(Resource.Id.etRTD1Last);

            bindingSet.Bind(tvRTD1Last).For(c => c.Label).To(vm => vm.TreadDepthOneLabel);
            bindingSet.Bind(tvRTD1Last).For(c => c.Hint).To(vm => vm.LastLabel);
            // A converter maps IsRtd1LastVisible to a visibility value, so the view model alone
            // decides whether the last value shows.
            bindingSet.Bind(tvRTD1Last).For(c => c.Visibility).To(vm => vm.IsRtd1LastVisible).WithConversion<BoolToVisibilityToInvisibilityConverter>();


            InputLineItem_EditText etRTD1 = view.FindViewById<InputLineItem_EditText>(Resource.Id.etRTD1);
            bindingSet.Bind(etRTD1).For(c => c.Label).To(vm => vm.TreadDepthOneLabel);
            // FitmentRTD1 is a double and the editor's Value is text, so this converter instance
            // bridges the two types.
            bindingSet.Bind(etRTD1).For(c => c.Value).To(vm => vm.FitmentRTD1).WithConversion(new DoubleToStringUserCultureConverter());
            bindingSet.Bind(etRTD1).For(c => c.Hint).To(vm => vm.Watermark_RTD1Str);
            // The condition for RTD1 is turned into a colour, so the field's colour tracks the
            // reading's condition.
            bindingSet.Bind(etRTD1).For(c => c.Color).To(vm => vm.TreadDepthConditionRtd1).WithConversion<InspectionConditionsToColorConverter>();
            // The keyboard input type follows the tread depth unit.
            bindingSet.Bind(etRTD1).For(c => c.InputTypeFlag).To(vm => vm.TreadDepthUnit).WithConversion<TreadDepthUnitKeyboardConverter>();
            bindingSet.Bind(etRTD1).For(c => c.CultureInfo).To(vm => vm.UserCultureInfo);
            bindingSet.Bind(etRTD1).For(c => c.CultureInfo).To(vm => vm.UserCultureInfo);
            // This key must match the FitmentRTD1 entry in Errors exactly, or the field shows no
            // error.
            bindingSet.Bind(etRTD1).For(c => c.Error).To(vm => vm.Errors["FitmentRTD1"]);
            // The field is read-only while CanInputValues is false.
            bindingSet.Bind(etRTD1).For(c => c.IsEnabled).To(vm => vm.CanInputValues);
        }
    }
}
