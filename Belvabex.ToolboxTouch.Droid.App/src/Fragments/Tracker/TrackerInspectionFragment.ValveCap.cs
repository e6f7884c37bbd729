/*
 * Wires the two valve-cap toggle buttons in the inspection layout to the view model, so taps run
 * commands while each button's label and checked state follow view-model properties.
 */
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    public partial class TrackerInspectionFragment : BaseFragment<TrackerInspectionViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Only adds bindings to the caller's set, which take effect when that set is applied;
        /// FindViewById returns null if the inflated layout lacks either button id.
        /// </summary>
        private void BindValveCapControls(Android.Views.View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            // missing valve cap button
            var missing = view.FindViewById<ToggleButton>(Resource.Id.missing_valve_cap_button);
            bindingSet.Bind(missing).For(c => c.BindClick()).To(vm => vm.MissingValveCapCommand);
            // TextOn and TextOff share one property, so the label stays the same whether checked
            // or not.
            bindingSet.Bind(missing).For(c => c.TextOn).To(vm => vm.MissingValveCapText);
            bindingSet.Bind(missing).For(c => c.TextOff).To(vm => vm.MissingValveCapText);
            // One-way only: a tap never writes Checked back, so the command must change
            // IsMissingValveCap for the state to follow the view model.
            bindingSet.Bind(missing).For(c => c.Checked).To(vm => vm.IsMissingValveCap).OneWay();

            // replaced valve cap button
            var replaced = view.FindViewById<ToggleButton>(Resource.Id.replaced_valve_cap_button);
            bindingSet.Bind(replaced).For(c => c.BindClick()).To(vm => vm.ValveCapReplacedCommand);
            bindingSet.Bind(replaced).For(c => c.TextOn).To(vm => vm.ReplacedText);
            bindingSet.Bind(replaced).For(c => c.TextOff).To(vm => vm.ReplacedText);
            // Same one-way rule; the two flags are separate properties, so whether they exclude
            // each other is up to the commands.
            bindingSet.Bind(replaced).For(c => c.Checked).To(vm => vm.IsReplacedValveCap).OneWay();
        }
    }
}
