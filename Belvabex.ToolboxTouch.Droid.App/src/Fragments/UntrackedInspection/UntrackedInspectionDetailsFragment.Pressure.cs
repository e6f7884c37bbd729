/*
 * Binds the pressure, sidecar sensor, valve cap and extension valve controls of the untracked
 * inspection details screen to view model properties and commands. It does this through a fluent
 * binding set supplied by the caller. Every control is found by id in the passed view, so that
 * view must be the inflated layout holding these ids. Several controls are bound more than once,
 * once per target property, and two lock toggles display view model state while their taps go
 * through commands.
 */
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using BooleanToOpacityConverter = Belvabex.ToolboxTouch.App.Core.Converters.BooleanToOpacityConverter;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    public partial class UntrackedInspectionDetailsFragment : BaseFragment<UntrackedInspectionDetailsViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Only adds bindings to bindingSet and never applies them; the caller owns the set and
        /// must apply it after this returns for any of these bindings to take effect.
        /// </summary>
        private void BindPressureInfo(View view , MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<UntrackedInspectionDetailsFragment , UntrackedInspectionDetailsViewModel> bindingSet)
        {
            // This group and Group39_04_Group share IsMultipleMountingPositionSelected, so both
            // appear and disappear together; a constraint layout Group passes its visibility to
            // every view it references.
            bindingSet.Bind (view.FindViewById<Group> (Resource.Id.groupUntrack))
                .For (c => c.Visibility)
                .To (vm => vm.IsMultipleMountingPositionSelected)
                .WithConversion<BoolToVisibilityConverter> (null)
                .OneWay ();
            
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.Group29_03_PressureMeasuredTextView)).For(c => c.Text)
                .To(vm => vm.PressureText);
            
            // With no mode given, EditText Text binds two-way in MvvmCross, so typing writes the
            // raw string into StrPressure.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.pressureField))
               .For(c => c.Text)
               .To(vm => vm.StrPressure);
            
            #region ErrorBinding
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.pressureField))
            .For(c => c.Hint)
            .To(vm => vm.PlaceHolderText);

            // The error is read through the Errors indexer with a literal key; renaming
            // StrPressure does not update this string, so the two must be kept in step by hand.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.pressureField))
            .For(c => c.Error)
            .To(vm => vm.Errors["StrPressure"]);

            // Text color follows PressureCondition through the converter.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.pressureField))
            .For(c => c.CurrentTextColor)
            .To(vm => vm.PressureCondition)
            .WithConversion<InspectionConditionsToColorConverter>();
            #endregion

            // Enabled and Alpha both read IsPressureEnabled, so a locked field is dimmed by the
            // opacity converter as well as blocked from input.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.pressureField))
               .For(c => c.Enabled)
               .To(vm => vm.IsPressureEnabled)
               .OneWay();

            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.pressureField))
                .For(c => c.Alpha)
                .To(vm => vm.IsPressureEnabled)
                .WithConversion<BooleanToOpacityConverter>();

            // A tap runs PressureLockCommand, while the next binding keeps Checked one-way. The
            // toggle therefore shows IsPressureEnabled as the command leaves it, and the tap
            // itself is not written back to the view model.
            bindingSet.Bind(view.FindViewById<ToggleButton>(Resource.Id.toggleButtonRecordPressure))
              .For(c => c.BindClick())
              .To(vm => vm.PressureLockCommand);

            bindingSet.Bind(view.FindViewById<ToggleButton>(Resource.Id.toggleButtonRecordPressure))
              .For(c => c.Checked)
              .To(vm => vm.IsPressureEnabled)
              .OneWay();            
            
            // ShowPressureBtn also controls Group31_ValveNozzleNumberGroup further down, so hiding
            // the lock toggle hides that group too.
            bindingSet.Bind(view.FindViewById<ToggleButton>(Resource.Id.toggleButtonRecordPressure))
                .For(c => c.Visibility)
                .To(vm => vm.ShowPressureBtn)
                .WithConversion<BoolToVisibilityConverter>(null);

            bindingSet.Bind(view.FindViewById<ImageView>(Resource.Id.ivRefreshPressureValue))
                .For(c => c.Visibility)
                .To(vm => vm.ShowPressureRefresh)
                .WithConversion<BoolToVisibilityConverter>(null);

            // The refresh icon is clickable and visible only while ShowPressureRefresh is true; a
            // tap runs ReadPressureValueFromLdlCommand.
            bindingSet.Bind(view.FindViewById<ImageView>(Resource.Id.ivRefreshPressureValue))
               .For(c => c.BindClick())
               .To(vm => vm.ReadPressureValueFromLdlCommand);

            // Shows the progress ring while IsShowPressureProgressRing is true.
            bindingSet.Bind (view.FindViewById<ProgressBar> (Resource.Id.pressureProgressRing))
                .For (c => c.Visibility)
                .To (vm => vm.IsShowPressureProgressRing)
                .WithConversion<BoolToVisibilityConverter> (null);

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.Group43_01_SensorialInspectionTextView)).For(c => c.Text)
                .To(vm => vm.IVText);

            bindingSet.Bind(view.FindViewById<CheckBox>(Resource.Id.chkInAccessibleValve))
               .For(c => c.Checked)
               .To(vm => vm.InAccessibleValve);

            bindingSet.Bind(view.FindViewById<Group>(Resource.Id.Group31_ValveNozzleNumberGroup))
               .For(c => c.Visibility)
               .To(vm => vm.ShowPressureBtn)
               .WithConversion<BoolToVisibilityConverter>(null);

            // SIDECAR SENSOR.

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.Group31_02_ValueInputCaptionTextView)).For(c => c.Text)
                .To(vm => vm.SensorIdText);

            // Same lock pattern as the pressure toggle: SensorLockCommand handles taps, and
            // Checked only mirrors IsSensorEnabled.
            bindingSet.Bind(view.FindViewById<ToggleButton>(Resource.Id.sensorToggleBtn))
                .For(c => c.BindClick())
                .To(vm => vm.SensorLockCommand);
            bindingSet.Bind(view.FindViewById<ToggleButton>(Resource.Id.sensorToggleBtn))
                .For(c => c.Checked)
                .To(vm => vm.IsSensorEnabled)
                .OneWay();
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.editTextSensorID))
                .For(c => c.Text)
                .To(vm => vm.SelectedSensorDataId);
            // Uses the same PlaceHolderText as the pressure field, so both inputs always show the
            // same hint.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.editTextSensorID))
                .For(c => c.Hint)
                .To(vm => vm.PlaceHolderText);

            // A click on the sensor id field runs SensorSearchCommand, in addition to the two-way
            // Text binding above.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.editTextSensorID))
                .For(c => c.BindClick())
                .To(vm => vm.SensorSearchCommand);

            // Enabled and Alpha follow IsSensorEnabled in the same way as the pressure field.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.editTextSensorID))
                .For(c => c.Enabled)
                .To(vm => vm.IsSensorEnabled)
                .OneWay();

            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.editTextSensorID))
                .For(c => c.Alpha)
                .To(vm => vm.IsSensorEnabled)
                .WithConversion<BooleanToOpacityConverter>();

            bindingSet.Bind(view.FindViewById<Group>(Resource.Id.Group39_04_Group))
                .For(c => c.Visibility)
                .To(vm => vm.IsMultipleMountingPositionSelected)
                .WithConversion<BoolToVisibilityConverter>(null);

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.Group31_04_ValveFeedingNozzleInputCaptionTextView)).For(c => c.Text)
                .To(vm => vm.ValveCapText);
            
            // Text, TextOn and TextOff all get MissingText, so the caption stays the same when the
            // button is checked or unchecked. A ToggleButton replaces Text with TextOn or TextOff
            // whenever its checked state changes, so binding Text alone would be overwritten.
            var ValveCapTYesBtn = view.FindViewById<ToggleButton>(Resource.Id.toggleButtonValveCapYes);
            bindingSet.Bind(ValveCapTYesBtn).For(btn => btn.Text).To(vm => vm.MissingText);
            bindingSet.Bind(ValveCapTYesBtn).For(btn => btn.TextOn).To(vm => vm.MissingText);
            bindingSet.Bind(ValveCapTYesBtn).For(btn => btn.TextOff).To(vm => vm.MissingText);
            // Unlike the lock toggles, Checked has no mode given, so the CompoundButton default
            // two-way binding applies and a tap writes IsMissingValveCap directly.
            bindingSet.Bind(ValveCapTYesBtn).For(c => c.Checked).To(vm => vm.IsMissingValveCap);

            // The replace toggle follows the missing toggle's pattern, using ReplacedText for its
            // fixed caption and IsValveCapReplace for its two-way checked state.
            var valveCapReplaceYesBtn = view.FindViewById<ToggleButton>(Resource.Id.toggleButtonValveCapReplaceYes);
            bindingSet.Bind(valveCapReplaceYesBtn).For(btn => btn.Text).To(vm => vm.ReplacedText);
            bindingSet.Bind(valveCapReplaceYesBtn).For(btn => btn.TextOn).To(vm => vm.ReplacedText);
            bindingSet.Bind(valveCapReplaceYesBtn).For(btn => btn.TextOff).To(vm => vm.ReplacedText);
            bindingSet.Bind(valveCapReplaceYesBtn).For(c => c.Checked).To(vm => vm.IsValveCapReplace);

            // The whole extension valve block hides when ShowExtValve is false; the controls below
            // stay bound while hidden.
            bindingSet.Bind(view.FindViewById<Group>(Resource.Id.groupExtValve))
               .For(c => c.Visibility)
               .To(vm => vm.ShowExtValve)
               .WithConversion<BoolToVisibilityConverter>(null)
               .OneWay();
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.Group31_03_ExtValueInputCaptionTextView)).For(c => c.Text)
                .To(vm => vm.ExtValueText);

            // This toggle reuses MissingText and ReplacedText from the valve cap buttons, so both
            // rows show the same captions and differ only in their checked properties.
            var extValueYesBtn = view.FindViewById<ToggleButton>(Resource.Id.toggleButtonExtValueYes);
            bindingSet.Bind(extValueYesBtn).For(btn => btn.Text).To(vm => vm.MissingText);
            bindingSet.Bind(extValueYesBtn).For(btn => btn.TextOn).To(vm => vm.MissingText);
            bindingSet.Bind(extValueYesBtn).For(btn => btn.TextOff).To(vm => vm.MissingText);
            bindingSet.Bind(extValueYesBtn).For(c => c.Checked).To(vm => vm.IsMissingExtValve);

            // The replace toggle writes IsExtValveReplace two-way, in the same way as its valve
            // cap counterpart.
            var extValueReplaceYesBtn = view.FindViewById<ToggleButton>(Resource.Id.toggleButtonExtValueReplaceYes);
            bindingSet.Bind(extValueReplaceYesBtn).For(btn => btn.Text).To(vm => vm.ReplacedText);
            bindingSet.Bind(extValueReplaceYesBtn).For(btn => btn.TextOn).To(vm => vm.ReplacedText);
            bindingSet.Bind(extValueReplaceYesBtn).For(btn => btn.TextOff).To(vm => vm.ReplacedText);
            bindingSet.Bind(extValueReplaceYesBtn).For(c => c.Checked).To(vm => vm.IsExtValveReplace);
        }
    }
}
