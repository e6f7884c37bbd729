/*
 * Binds each row of a sensor list to a PositionTaskDetailViewModel through MvvmCross fluent
 * bindings. SetupBindings receives a binding set and the row's view, then calls five helpers. Each
 * helper finds child TextViews by resource id and adds text, text-colour, click or visibility
 * bindings for mount position, sensor id, temperature, pressure and last-communicated time. The
 * set is applied once at the end. For each reading, the text and the text colour are both bound to
 * the same view-model property, each through its own converter.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Base;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.Plugin.Visibility;
using Belvabex.Common.App.Core;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    /// <summary>
    /// The generic argument fixes the view-model type that every binding expression in this adapter
    /// is written against.
    /// </summary>
    public class TrackerVehicleDetailSensorsListViewAdapter : BaseMvxAdapter<PositionTaskDetailViewModel>
    {
        public TrackerVehicleDetailSensorsListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        public override void SetupBindings(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, PositionTaskDetailViewModel> bindingSet, View view)
        {
            BindSensorPosition(bindingSet, view);
            BindSensorId(bindingSet, view);
            BindTemperature(bindingSet, view);
            BindPressure(bindingSet, view);
            BindLastCommunicated(bindingSet, view);
            // Apply runs only after every helper has added its descriptions, so all bindings for
            // the row are applied together from one set.
            bindingSet.Apply();
        }

        private void BindSensorPosition(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, PositionTaskDetailViewModel> bindingSet, View view)
        {
            TextView positionTextView = view.FindViewById<TextView>(Resource.Id.sensor_item_position);
            bindingSet.Bind(positionTextView).For(v => v.Text).To(vm => vm.DisplayMountPosition);

            // The manage icon is a TextView whose glyph comes from the view model's ManageIcon
            // text rather than from an image resource.
            TextView manageIconTextView = view.FindViewById<TextView>(Resource.Id.sensor_item_manage_icon);
            bindingSet.Bind(manageIconTextView).For(v => v.Text).To(vm => vm.ManageIcon);

            // A tap on the manage icon runs the row view model's GoToSensorSelectionCommand, so
            // this one TextView carries both a text binding and a command binding.
            bindingSet.Bind(manageIconTextView).For(v => v.BindClick()).To(vm => vm.GoToSensorSelectionCommand);
        }

        private void BindSensorId(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, PositionTaskDetailViewModel> bindingSet, View view)
        {
            TextView idTextView = view.FindViewById<TextView>(Resource.Id.sensor_item_id);
            // SensorId drives both the text, through EmptyValueConverter, and the colour, through
            // StringToPlaceholderColorConverter, so the two stay in step whenever the id changes.
            bindingSet.Bind(idTextView).For(v => v.Text).To(vm => vm.SensorId)
                .WithConversion<EmptyValueConverter>(null);
            bindingSet.Bind(idTextView).For(v => v.BindTextColor()).To(vm => vm.SensorId)
                .WithConversion<StringToPlaceholderColorConverter>(null);
        }

        private void BindTemperature(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, PositionTaskDetailViewModel> bindingSet, View view)
        {
            TextView temperatureLabelTextView = view.FindViewById<TextView>(Resource.Id.sensor_item_temperature_label);
            bindingSet.Bind(temperatureLabelTextView).For(v => v.Text).To(vm => vm.TemperatureLabel);

            TextView temperatureTextView = view.FindViewById<TextView>(Resource.Id.sensor_item_temperature_value);
            // TemperatureValue feeds two bindings: DoubleToStringPlaceholderConverter turns it
            // into the shown text, and NumericToPlaceholderColorConverter picks its colour.
            bindingSet.Bind(temperatureTextView).For(v => v.Text).To(vm => vm.TemperatureValue)
                .WithConversion<DoubleToStringPlaceholderConverter>(null);
            bindingSet.Bind(temperatureTextView).For(v => v.BindTextColor()).To(vm => vm.TemperatureValue)
                .WithConversion<NumericToPlaceholderColorConverter>(null);

            TextView temperatureTextViewUoM = view.FindViewById<TextView>(Resource.Id.sensor_item_temperature_uom);
            // The unit text is bound separately from the value, so it can be hidden without
            // clearing the value's text.
            bindingSet.Bind(temperatureTextViewUoM).For(v => v.Text).To(vm => vm.TemperatureUoMLabel);
            // The unit label is visible only while HasTemperature is true.
            bindingSet.Bind(temperatureTextViewUoM).For(v => v.BindVisible()).To(vm => vm.HasTemperature)
                .WithConversion(new MvxVisibilityValueConverter()); ;
        }

        private void BindPressure(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, PositionTaskDetailViewModel> bindingSet, View view)
        {
            TextView pressureLabelTextView = view.FindViewById<TextView>(Resource.Id.sensor_item_pressure_label);
            bindingSet.Bind(pressureLabelTextView).For(v => v.Text).To(vm => vm.PressureLabel);

            TextView pressureTextView = view.FindViewById<TextView>(Resource.Id.sensor_item_pressure_value);
            // Unlike the other converters, which are named by type, PressureValueConverter is
            // supplied as an instance created here, with a null parameter.
            bindingSet.Bind(pressureTextView).For(v => v.Text).To(vm => vm.PressureValue)
                .WithConversion(new PressureValueConverter(), null);
            // Pressure uses the same numeric colour converter as temperature, so both readings are
            // coloured by the same rule.
            bindingSet.Bind(pressureTextView).For(v => v.BindTextColor()).To(vm => vm.PressureValue)
                .WithConversion<NumericToPlaceholderColorConverter>(null);
        }

        private void BindLastCommunicated(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, PositionTaskDetailViewModel> bindingSet, View view)
        {
            TextView lastInspectionLabelTextView = view.FindViewById<TextView>(Resource.Id.sensor_item_last_communicated_label);
            bindingSet.Bind(lastInspectionLabelTextView).For(v => v.Text).To(vm => vm.LastCommunicatedLabel);

            TextView lastCommunicatedTextView = view.FindViewById<TextView>(Resource.Id.sensor_item_last_communicated_value);
            // The string "--" is handed to InspectionDateTimeToLastSeenConverter as its converter
            // parameter, while the colour binding below passes none.
            bindingSet.Bind(lastCommunicatedTextView).For(v => v.Text).To(vm => vm.LastCommunicatedValue).WithConversion<InspectionDateTimeToLastSeenConverter>("--");
            bindingSet.Bind(lastCommunicatedTextView).For(v => v.BindTextColor()).To(vm => vm.LastCommunicatedValue).WithConversion<DateTimeToPlaceholderColorConverter>(null);
        }

        /// <summary>
        /// The empty override leaves the row's look entirely to its layout and the bindings above.
        /// </summary>
        public override void StyleView(View view)
        {
        }
    }
}
