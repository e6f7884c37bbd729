/*
 * Connects the condition and notes rows of the inspection screen to the view model. Each method
 * finds its views by resource id under the given root view and adds bindings to the fluent set
 * passed in by the caller, so the bindings take effect only once that set is applied. Every row's
 * enabled or opacity state follows CanInputValues, so the rows are locked and unlocked together.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    public partial class TrackerInspectionFragment : BaseFragment<TrackerInspectionViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// The condition row shows the selected damage name as its value, and tapping the whole row
        /// runs ShowConditionsCommand.
        /// </summary>
        private void BindCondition(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {

            InputLineItem_TextView condition = view.FindViewById<InputLineItem_TextView>(Resource.Id.frag_inspection_condition);

            bindingSet.Bind(condition)
                .For(c => c.Label)
                .To(vm => vm.ConditionsLabel);

            bindingSet.Bind(condition)
                .For(c => c.Value)
                .To(vm => vm.SelectedDamageName)
                .WithConversion<EmptyValueConverter>();

            bindingSet.Bind(condition)
                .For(c => c.BindClick())
                .To(vm => vm.ShowConditionsCommand);

            bindingSet.Bind(condition)
                .For(c => c.IsEnabled)
                .To(vm => vm.CanInputValues);
        }

        private void BindNotes(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            InputLineItem_TextView notes = view.FindViewById<InputLineItem_TextView>(Resource.Id.frag_inspection_notes);

            bindingSet.Bind(notes)
                .For(c => c.Label)
                .To(vm => vm.NotesTitle);

            bindingSet.Bind(notes)
                .For(c => c.IsEnabled)
                .To(vm => vm.CanInputValues);

            // The click and drawable bindings target the row's Icon child rather than the row, so
            // only the icon, not the rest of the notes row, runs ModifyCommentsCommand.
            bindingSet.Bind(notes.Icon)
                .For(c => c.BindClick())
                .To(vm => vm.ModifyCommentsCommand);

            // The icon swaps between the arrow and the add-circle drawable as HasComments changes.
            bindingSet.Bind(notes.Icon)
                .For(c => c.BindDrawableId())
                .To(vm => vm.HasComments)
                .WithDictionaryConversion(DictionaryConversionHelper.ForBool(Resource.Drawable.ic_keyboard_arrow_right_black_24dp,
                    Resource.Drawable.ic_add_circle_outline_black_24dp));

            // The time stamp row shows NotesDateTime in its Label slot, not as a value.
            InputLineItem_TextView notesTimeStamp = view.FindViewById<InputLineItem_TextView>(Resource.Id.frag_inspection_notes_time_stamp);

            bindingSet.Bind(notesTimeStamp)
                .For(c => c.Label)
                .To(vm => vm.NotesDateTime);

            bindingSet.Bind(notesTimeStamp)
                .For(c => c.IsEnabled)
                .To(vm => vm.CanInputValues);


            var notesContent = view.FindViewById<TextView>(Resource.Id.frag_inspection_notes_content);

            bindingSet.Bind(notesContent)
                .For(c => c.Text)
                .To(vm => vm.NotesContent).WithConversion<EmptyValueConverter>();

            // The notes content is a plain TextView rather than a line item, so CanInputValues
            // drives its opacity instead of an enabled state.
            bindingSet.Bind(notesContent)
                .For(c => c.Alpha)
                .To(vm => vm.CanInputValues).WithConversion<BooleanToOpacityConverter>();
        }
    }
}
