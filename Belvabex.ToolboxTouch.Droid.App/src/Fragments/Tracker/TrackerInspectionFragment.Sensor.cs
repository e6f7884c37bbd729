/*
 * Connects the sensor row of the tracker inspection screen to the view model with MvvmCross fluent
 * bindings, covering its visibility, label, value, enabled state, row tap and lock icon.
 * BindSensor only adds these bindings to the set the caller passes in.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Plugin.Color.Droid;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    public partial class TrackerInspectionFragment : BaseFragment<TrackerInspectionViewModel>, IHandleBackNavigation
    {
        private void BindSensor(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            // FindViewById returns null when the layout has no sensor view, and every binding
            // below relies on this row existing.
            InputLineItem_TextView inputLineItem = view.FindViewById<InputLineItem_TextView>(Resource.Id.sensor);

            // The cast to object lets the enum-typed Visibility property fit the object-typed
            // target selector.
            bindingSet.Bind(inputLineItem).For(c => (object)c.Visibility)
                .To(vm => vm.IsTireMaticsEquippedVehicle)
                .WithConversion<BoolToVisibilityConverter>();

            bindingSet.Bind(inputLineItem).For(c => c.Label).To(vm => vm.SensorLabel);

            bindingSet.Bind(inputLineItem).For(c => c.Value)
                .To(vm => vm.SelectedSensorDataId).WithConversion<EmptyValueConverter>();
            bindingSet.Bind(inputLineItem).For(c => c.IsEnabled).To(vm => vm.IsSensorEnabled);
            bindingSet.Bind(inputLineItem).For(c => c.BindClick())
                .To(vm => vm.SensorSearchCommand);
            bindingSet.Bind(inputLineItem).For(c => c.FontAwesomeValueIconText).To(vm => vm.SensorLockIcon);
            // The lock icon is bound as its own view, so tapping it runs SensorLockCommand rather
            // than the row's search command.
            bindingSet.Bind(inputLineItem.FontAwesomeValueIcon).For(c => c.BindClick()).To(vm => vm.SensorLockCommand);
        }
    }
}
