/*
 * Binds one inspection row in a RecyclerView to an InspectionDetailCellViewModel, mapping its
 * text, colors, visibility, enabled state and click commands onto the row's views. The constructor
 * gives DelayBind a single binding set that is built and applied once the holder's data context is
 * available, so one holder instance can be rebound as rows are recycled. A few text colors that
 * never change are set directly on the views instead of being bound. Three private helpers build
 * the lookup tables and converter the bindings use, and they read the toolboxColors field.
 */
using System.Collections.Generic;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Colors;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using static Android.Graphics.Color;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    /// <summary>
    /// Holder for one row of the yard check list; every data-driven part of the row comes from the
    /// bound view model, and the holder keeps no row state of its own.
    /// </summary>
    public class YardCheckRecyclerViewHolder : MvxRecyclerViewHolder
    {
        /// <summary>
        /// Palette whose values are strings passed to ParseColor; the binding helpers and the fixed
        /// text colors both read it.
        /// </summary>
        private readonly IToolboxColors toolboxColors;

        /// <summary>
        /// Sets up the deferred bindings first and then the fixed colors; both look up views by id
        /// on itemView, so the layout must contain every id used here.
        /// </summary>
        public YardCheckRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            // Must be assigned before DelayBind, because DelayBind can run its action at once when
            // a data context is already set, and the helper methods inside that action read this
            // field.
            toolboxColors = new ToolboxColors();
            this.DelayBind(() =>
            {
                // All bindings below go into this one typed set, and none of them takes effect
                // until Apply at the end of the lambda.
                var set = this.CreateBindingSet<YardCheckRecyclerViewHolder, InspectionDetailCellViewModel>();

                var inspectionDetailWheelPosition = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_wheel_position);
                set.Bind(inspectionDetailWheelPosition)
                    .For(textview => textview.Text)
                    .To(vm => vm.MountingPositionLabel);
                // Despite its name this is a TextView; it shows the tread depth placeholder, and
                // its color follows whether a pull point check is needed.
                var inspectionDetailTreadDepthEditText = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_tread_depth);
                set.Bind(inspectionDetailTreadDepthEditText)
                    .For(textview => textview.Text)
                    .To(vm => vm.TreadDepthPlaceholder);
                // GetLabelEnabledDisableColor maps the two bool values to the parsed Label color
                // and Gray; the same table is reused for the pressure and inaccessible valve
                // labels.
                set.Bind(inspectionDetailTreadDepthEditText)
                    .For(textView => textView.BindTextColor())
                    .To(vm => vm.InspectionGroup.PullPointCheckNeeded)
                    .WithDictionaryConversion(GetLabelEnabledDisableColor());

                var inspectionDetailLabel = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_label);
                // The label color depends on whether DamageId is null, choosing between the
                // Critical and Placeholder colors through NullToColorConverter.
                set.Bind(inspectionDetailLabel)
                    .For(txtView => txtView.BindTextColor())
                    .To(vm => vm.InspectionDetail.DamageId)
                    .WithConversion(ErrorTextColorConverter(), null);
                set.Bind(inspectionDetailLabel)
                    .For(textview => textview.Text)
                    .To(vm => vm.ConditionsValueText);

                // The whole conditions area is clickable and runs LaunchConditionsCommand rather
                // than a single child view.
                var inspectionDetailConditionsInformationTextView = itemView.FindViewById<LinearLayout>(Resource.Id.inspection_detail_conditions_information);
                set.Bind(inspectionDetailConditionsInformationTextView)
                    .For(layout => layout.BindClick())
                    .To(vm => vm.LaunchConditionsCommand);

                var inspectionDetailConditionsLabel = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_condition_label);
                set.Bind(inspectionDetailConditionsLabel)
                    .For(txtView => txtView.Text)
                    .To(vm => vm.ConditionsLabelText);

                // The value text appears only when HasPullPointCondition is true; its text is
                // bound to RecommendedPullPointString.
                var inspectionDetailConditionsValue = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_condition_value);
                set.Bind(inspectionDetailConditionsValue)
                    .For(txtView => txtView.Text)
                    .To(vm => vm.RecommendedPullPointString);
                set.Bind(inspectionDetailConditionsValue)
                    .For(txtView => txtView.BindVisible())
                    .To(vm => vm.HasPullPointCondition);
                set.Bind(inspectionDetailConditionsValue)
                    .For(txtView => txtView.Text)
                    .To(vm => vm.RecommendedPullPointString);

                // Shows the recommended pressure only when the view model reports a pressure
                // condition.
                var inspectionDetailRecommendedPressureLabel = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_recommended_pressure_label);
                set.Bind(inspectionDetailRecommendedPressureLabel)
                    .For(txtView => txtView.Text)
                    .To(vm => vm.RecommendedPressureString);
                set.Bind(inspectionDetailRecommendedPressureLabel)
                    .For(txtView => txtView.BindVisible())
                    .To(vm => vm.HasPressureCondition);

                // The lock is shown as text, is visible only when IsPressureLockable, and a click
                // runs TogglePressureLockCommand; the view model decides the new state and the
                // text follows through the binding.
                var inspectionDetailPressureLockValue = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_pressure_lock_value);
                set.Bind(inspectionDetailPressureLockValue)
                    .For(txtView => txtView.Text)
                    .To(vm => vm.PresureLockIcon);
                set.Bind(inspectionDetailPressureLockValue)
                    .For(txtView => txtView.BindVisible())
                    .To(vm => vm.IsPressureLockable);
                set.Bind(inspectionDetailPressureLockValue)
                     .For(textView => textView.BindClick())
                     .To(vm => vm.TogglePressureLockCommand);

                // Both mismatch labels share MismatchText; only their visibility flags differ, so
                // each appears just for its own kind of mismatch. Their Warning color is set once
                // after the binding set.
                var inspectionDetailTreadDepthMismatch = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_tread_depth_mismatch);
                set.Bind(inspectionDetailTreadDepthMismatch)
                    .For(editText => editText.Text)
                    .To(vm => vm.MismatchText);
                set.Bind(inspectionDetailTreadDepthMismatch)
                    .For(editText => editText.BindVisible())
                    .To(vm => vm.HasTreadDepthMismatch);

                var inspectionDetailPressureMismatch = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_pressure_mismatch);
                set.Bind(inspectionDetailPressureMismatch)
                    .For(editText => editText.Text)
                    .To(vm => vm.MismatchText);
                set.Bind(inspectionDetailPressureMismatch)
                    .For(editText => editText.BindVisible())
                    .To(vm => vm.HasPressureMismatch);

                // Pressure label text and its enabled/disabled color; IsPressureTextFieldEnabled
                // also enables the pressure field and the bottom area further down, so all three
                // change together.
                var inspectionDetailPressureInspectionLabel = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_pressure_inspection_label);
                set.Bind(inspectionDetailPressureInspectionLabel)
                    .For(txtView => txtView.Text)
                    .To(vm => vm.PressureLabelText);
                set.Bind(inspectionDetailPressureInspectionLabel)
                    .For(textView => textView.BindTextColor())
                    .To(vm => vm.IsPressureTextFieldEnabled)
                    .WithDictionaryConversion(GetLabelEnabledDisableColor());

                // Visible only when the pressure came from Tirematics; its color is the fixed
                // TPMSActiveColor set below.
                var inspectionDetailTirematicsIcon = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_tirematics_icon);
                set.Bind(inspectionDetailTirematicsIcon)
                    .For(textView => textView.Text)
                    .To(vm => vm.TirematicsIcon);
                set.Bind(inspectionDetailTirematicsIcon)
                    .For(textView => textView.BindVisible())
                    .To(vm => vm.IsPressureFromTirematics);

                // Checked is one-way so the toggle never writes back; a click runs
                // MissingValveCapCommand, and the changed IsMissingValveCap then flows back into
                // Checked.
                var inspectionDetailValveCapCheck = itemView.FindViewById<ToggleButton>(Resource.Id.inspection_detail_valve_cap_toggle);
                set.Bind(inspectionDetailValveCapCheck)
                    .For(toggleButton => toggleButton.Checked)
                    .To(vm => vm.IsMissingValveCap)
                    .OneWay();
                set.Bind(inspectionDetailValveCapCheck)
                    .For(toggleButton => toggleButton.BindClick())
                    .To(vm => vm.MissingValveCapCommand);
                // Text, TextOn and TextOff all get the same string because a ToggleButton replaces
                // its text with TextOn or TextOff when its checked state changes; binding all
                // three keeps the label the same in both states.
                set.Bind(inspectionDetailValveCapCheck)
                    .For(toggleButton => toggleButton.Text)
                    .To(vm => vm.MissingValveCapText);
                set.Bind(inspectionDetailValveCapCheck)
                    .For(toggleButton => toggleButton.TextOn)
                    .To(vm => vm.MissingValveCapText);
                set.Bind(inspectionDetailValveCapCheck)
                    .For(toggleButton => toggleButton.TextOff)
                    .To(vm => vm.MissingValveCapText);

                // Same pattern as the valve cap toggle: one-way Checked from
                // InspectionDetail.IsReplace, state changes go through ReplacedCommand, and one
                // label for both states.
                var inspectionDetailReplaceCheck = itemView.FindViewById<ToggleButton>(Resource.Id.inspection_detail_replace_toggle);
                set.Bind(inspectionDetailReplaceCheck)
                    .For(toggleButton => toggleButton.Checked)
                    .To(vm => vm.InspectionDetail.IsReplace)
                    .OneWay();
                set.Bind(inspectionDetailReplaceCheck)
                    .For(toggleButton => toggleButton.BindClick())
                    .To(vm => vm.ReplacedCommand);
                set.Bind(inspectionDetailReplaceCheck)
                    .For(toggleButton => toggleButton.Text)
                    .To(vm => vm.ReplacedText);
                set.Bind(inspectionDetailReplaceCheck)
                    .For(toggleButton => toggleButton.TextOn)
                    .To(vm => vm.ReplacedText);
                set.Bind(inspectionDetailReplaceCheck)
                    .For(toggleButton => toggleButton.TextOff)
                    .To(vm => vm.ReplacedText);

                // IsInaccessibleValveEnabled drives both this label's color and the check box's
                // Enabled below, so the label greys out when the check box is disabled.
                var inspectionDetailInaccessibleValveLabel = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_inaccessible_valve_label);
                set.Bind(inspectionDetailInaccessibleValveLabel)
                    .For(textView => textView.BindTextColor())
                    .To(vm => vm.IsInaccessibleValveEnabled)
                    .WithDictionaryConversion(GetLabelEnabledDisableColor());
                set.Bind(inspectionDetailInaccessibleValveLabel)
                    .For(textView => textView.Text)
                    .To(vm => vm.InaccessibleValveLabelText);

                var inspectionDetailRetreadLabel = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_retread_label);
                set.Bind(inspectionDetailRetreadLabel)
                    .For(textView => textView.Text)
                    .To(vm => vm.RetreadLabelText);

                // Checked uses the default binding mode with NullableValueConverter between the
                // check box and InspectionDetail.IsRetread.
                var inspectionDetailRetreadCheckBox = itemView.FindViewById<CheckBox>(Resource.Id.inspection_detail_retread_check);
                set.Bind(inspectionDetailRetreadCheckBox)
                    .For(checkBox => checkBox.Checked)
                    .To(vm => vm.InspectionDetail.IsRetread)
                    .WithConversion<NullableValueConverter>();

                var inspectionDetailInaccessibleValveCheck = itemView.FindViewById<CheckBox>(Resource.Id.inspection_detail_inaccessible_valve_check);
                set.Bind(inspectionDetailInaccessibleValveCheck)
                    .For(checkBox => checkBox.Enabled)
                    .To(vm => vm.IsInaccessibleValveEnabled)
                    .WithConversion<NullableValueConverter>();
                // Checked state of the inaccessible valve box, bound to InaccessibleValve through
                // the same NullableValueConverter.
                set.Bind(inspectionDetailInaccessibleValveCheck)
                    .For(checkBox => checkBox.Checked)
                    .To(vm => vm.InaccessibleValve)
                    .WithConversion<NullableValueConverter>();

                // Photo icon is shown according to HasPhotoPath and opens the camera through
                // LaunchCameraCommand when tapped.
                var inspectionDetailPhotoIcon = itemView.FindViewById<ImageView>(Resource.Id.inspection_detail_photo_icon);
                set.Bind(inspectionDetailPhotoIcon)
                    .For(imageView => imageView.Visibility)
                    .To(vm => vm.HasPhotoPath)
                    .WithConversion<Converters.BoolToVisibilityConverter>();
                set.Bind(inspectionDetailPhotoIcon)
                    .For(imageView => imageView.BindClick())
                    .To(vm => vm.LaunchCameraCommand);

                // Performance tracking icon: visibility from ShouldShowPerformanceTracking, tap
                // runs LaunchPerformanceTrackingCommand, and the drawable is picked from
                // PerformanceTrackingStatus through GetPerformanceTrackerIcon.
                var inspectionDetailTireSurface = itemView.FindViewById<ImageView>(Resource.Id.inspection_detail_tire_surface);
                set.Bind(inspectionDetailTireSurface)
                    .For(imageView => imageView.Visibility)
                    .To(vm => vm.ShouldShowPerformanceTracking)
                    .WithConversion<Converters.BoolToVisibilityConverter>();
                set.Bind(inspectionDetailTireSurface)
                    .For(imageView => imageView.BindClick())
                    .To(vm => vm.LaunchPerformanceTrackingCommand);
                set.Bind(inspectionDetailTireSurface)
                    .For(imageView => imageView.BindDrawableId())
                    .To(vm => vm.PerformanceTrackingStatus)
                    .WithDictionaryConversion(GetPerformanceTrackerIcon());

                // Notes icon shows when HasNotes is true and a tap runs ModifyNotesCommand.
                var inspectionDetailNotes = itemView.FindViewById<ImageView>(Resource.Id.inspection_detail_tire_notes);
                set.Bind(inspectionDetailNotes)
                    .For(imageView => imageView.Visibility)
                    .To(vm => vm.HasNotes)
                    .WithConversion<Converters.BoolToVisibilityConverter>();
                set.Bind(inspectionDetailNotes)
                    .For(imageView => imageView.BindClick())
                    .To(vm => vm.ModifyNotesCommand);

                // Row opacity follows IsCurrentInspection through BooleanToOpacityConverter,
                // applied to the Alpha of itemView's RootView.
                set.Bind(itemView.RootView)
                   .For(view => view.Alpha)
                   .To(vm => vm.IsCurrentInspection)
                   .WithConversion<BooleanToOpacityConverter>();

                var inspectionDetailPermittedTireSize = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_permitted_size);
                set.Bind(inspectionDetailPermittedTireSize)
                    .For(textView => textView.Text)
                    .To(vm => vm.PermittedTireSizeLabel);

                // The key listener is chosen from DeviceCultureInfo by
                // NumericKeyboardForCultureInfo; the pressure field below gets the same listener
                // binding.
                var inspectionDetailTreadDepthEdt = itemView.FindViewById<EditText>(Resource.Id.inspection_detail_edit_text);
                set.Bind(inspectionDetailTreadDepthEdt)
                    .For(txt => txt.KeyListener)
                    .To(vm => vm.DeviceCultureInfo)
                    .WithConversion<Converters.NumericKeyboardForCultureInfo>();
                // Editable only while InspectionGroup.PullPointCheckNeeded is true, the same flag
                // that colors the tread depth label earlier in the set.
                set.Bind(inspectionDetailTreadDepthEdt)
                    .For(txt => txt.Enabled)
                    .To(vm => vm.InspectionGroup.PullPointCheckNeeded);
                // Text color comes from TreadDepthCondition through
                // InspectionConditionsToColorConverter; the pressure field uses the same converter
                // with PressureCondition.
                set.Bind(inspectionDetailTreadDepthEdt)
                   .For(txt => txt.BindTextColor())
                   .To(vm => vm.TreadDepthCondition)
                   .WithConversion<Converters.InspectionConditionsToColorConverter>();

                // inspectionDetailInch holds the pressure edit text; it gets its color from
                // PressureCondition, its hint from PressurePlaceholder and its Enabled state from
                // IsPressureTextFieldEnabled.
                var inspectionDetailInch = itemView.FindViewById<EditText>(Resource.Id.inspection_detail_pressure_text);
                set.Bind(inspectionDetailInch)
                   .For(txt => txt.BindTextColor())
                   .To(vm => vm.PressureCondition)
                   .WithConversion<Converters.InspectionConditionsToColorConverter>();
                set.Bind(inspectionDetailInch)
                   .For(txt => txt.Hint)
                       .To(vm => vm.PressurePlaceholder);
                set.Bind(inspectionDetailInch)
                   .For(txt => txt.Enabled)
                   .To(vm => vm.IsPressureTextFieldEnabled);
                set.Bind(inspectionDetailInch)
                    .For(txt => txt.KeyListener)
                    .To(vm => vm.DeviceCultureInfo)
                   .WithConversion<Converters.NumericKeyboardForCultureInfo>();

                // The bottom container's Enabled follows the same IsPressureTextFieldEnabled flag
                // as the pressure field and label.
                var inspectionDetailBottomAreaLayout = itemView.FindViewById<LinearLayout>(Resource.Id.inspection_detail_bottom_area_container);
                set.Bind(inspectionDetailBottomAreaLayout)
                    .For(layout => layout.Enabled)
                   .To(vm => vm.IsPressureTextFieldEnabled);

                // Shown only when HasIncreasedPerformanceTrackingTreadDepth is true; its Critical
                // color is set once below.
                var inspectionDetailChange = itemView.FindViewById<TextView>(Resource.Id.inspection_detail_change_text);
                set.Bind(inspectionDetailChange)
                   .For(editText => editText.Text)
                   .To(vm => vm.IncreasedTreadLabel);
                set.Bind(inspectionDetailChange)
                    .For(editText => editText.BindVisible())
                    .To(vm => vm.HasIncreasedPerformanceTrackingTreadDepth);

                // Activates every binding in the set, pushing current view model values into the
                // views and starting to listen for changes.
                set.Apply();
            });

            // These colors do not depend on the row, so they are set once here and are not part of
            // the bindings. ParseColor is given palette strings, so a palette value that cannot be
            // parsed fails here while the holder is being built.
            itemView.FindViewById<TextView>(Resource.Id.inspection_detail_pressure_mismatch).SetTextColor(ParseColor(toolboxColors.Warning));
            itemView.FindViewById<TextView>(Resource.Id.inspection_detail_tread_depth_mismatch).SetTextColor(ParseColor(toolboxColors.Warning));
            itemView.FindViewById<TextView>(Resource.Id.inspection_detail_change_text).SetTextColor(ParseColor(toolboxColors.Critical));
            itemView.FindViewById<TextView>(Resource.Id.inspection_detail_tirematics_icon).SetTextColor(ParseColor(toolboxColors.TPMSActiveColor));
        }

        /// <summary>
        /// Builds a new table on each call, so every binding that uses it gets its own instance,
        /// pairing the parsed Label color with Gray.
        /// </summary>
        private Dictionary<bool, Color> GetLabelEnabledDisableColor()
        {
            return DictionaryConversionHelper.ForBool(ParseColor(toolboxColors.Label), Gray);
        }

        /// <summary>
        /// Gives a converter that picks Critical or Placeholder depending on whether the bound
        /// value is null; used for the DamageId label color.
        /// </summary>
        private NullToColorConverter ErrorTextColorConverter()
        {
            return NullToColorConverter.WithColors(ParseColor(toolboxColors.Critical), ParseColor(toolboxColors.Placeholder));
        }

        /// <summary>
        /// Maps the six tracking states to drawable ids: NotStarted and Stopped to gray,
        /// StartedRegistration and StartedFitmentIncomplete to yellow, and the two complete states
        /// to green.
        /// </summary>
        private Dictionary<PerformanceTrackingStatus, int> GetPerformanceTrackerIcon()
        {
            return new Dictionary<PerformanceTrackingStatus, int>
            {
                {PerformanceTrackingStatus.NotStarted, Resource.Drawable.icon_tireless_gray},
                {PerformanceTrackingStatus.Stopped, Resource.Drawable.icon_tireless_gray},
                {PerformanceTrackingStatus.StartedRegistration, Resource.Drawable.icon_tireless_yellow},
                {PerformanceTrackingStatus.StartedRegistrationComplete, Resource.Drawable.icon_tireless_green},
                {PerformanceTrackingStatus.StartedFitmentIncomplete, Resource.Drawable.icon_tireless_yellow},
                {PerformanceTrackingStatus.StartedFitmentComplete, Resource.Drawable.icon_tireless_green}
            };
        }
    }
}
