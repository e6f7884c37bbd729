/*
 * A linear layout that inflates the mounting-position task view and binds its checkbox,
 * first-found date and three predictive disposition toggle buttons to a task detail view model
 * through MvvmCross. The constructor calls Initialize, which builds the binding context, inflates
 * the layout into this view and queues the bindings with DelayBind. The constructor then sets the
 * data context, which lets the queued bindings be created and applied. Once IsFixed is true, the
 * checkbox and all three buttons are disabled.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Views
{
    public class TrackerVehicleDetailMountingPositionTask : LinearLayout, IMvxBindingContextOwner
    {
        /// <summary>
        /// Created once in Initialize. The BindingContext property exposes it and refuses any
        /// replacement.
        /// </summary>
        private IMvxAndroidBindingContext bindingContext;

        public TrackerVehicleDetailMountingPositionTask(Context context, TirematicsTaskDetailViewModel viewModel)
           : base(context)
        {
            Initialize(context);
            // This must come after Initialize, because setting the data context is what runs the
            // binding action queued there.
            BindingContext.DataContext = viewModel;
        }

        public IMvxBindingContext BindingContext
        {
            get
            {
                return bindingContext;
            }

            set
            {
                // The binding context is fixed for the life of the view, so any attempt to assign
                // one throws.
                throw new NotImplementedException("BindingContext is readonly in the list item");
            }
        }

        // Custom element initialization.
        private void Initialize(Context context)
        {
            // The cast needs the context to implement IMvxLayoutInflaterHolder, usually the
            // hosting MvvmCross activity. Any other context throws InvalidCastException here.
            bindingContext = new MvxAndroidBindingContext(context, (IMvxLayoutInflaterHolder)context);

            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Passing this as the root attaches the inflated views as children of this layout. The
            // returned view is what the Bind methods search with FindViewById.
            var view = inflater.Inflate(Resource.Layout.view_mounting_position_task, this);

            // The bindings are deferred until a data context exists, so they are built against the
            // real view model.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<IMvxBindingContextOwner, TirematicsTaskDetailViewModel>();

                BindCheckbox(set, view);
                BindDate(set, view);
                BindPredictiveResult(set, view);

                // None of the bindings described above take effect until the set is applied.
                set.Apply();
            });
        }

        private void BindCheckbox(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TirematicsTaskDetailViewModel> bindingSet, View view)
        {
            //Checkbox
            var checkbox = view.FindViewById<InputLineItem_CheckBox>(Resource.Id.task_predictive_checkbox);
            bindingSet.Bind(checkbox).For(c => c.Label).To(vm => vm.TaskCodeDisplay);
            bindingSet.Bind(checkbox).For(c => c.Checked).To(vm => vm.IsFixed);
            // The converter inverts IsFixed, so a fixed task is shown checked, struck through and
            // disabled.
            bindingSet.Bind(checkbox).For(c => c.IsEnabled).To(vm => vm.IsFixed).WithConversion(new BooleanReverseValueConverter());
            bindingSet.Bind(checkbox).For(c => c.IsLabelStrikeThru).To(vm => vm.IsFixed);
            // The predictive icon text is shown only for predictive tasks.
            bindingSet.Bind(checkbox).For(c => c.IsAlternativeTextVisible).To(vm => vm.IsPredictive);

            //Problem text
            bindingSet.Bind(checkbox).For(c => c.AlternativeTextValue).To(vm => vm.PredictiveIcon);
        }
        private void BindDate(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TirematicsTaskDetailViewModel> bindingSet, View view)
        {
            //First found label
            TextView firstfoundLabel = view.FindViewById<TextView>(Resource.Id.task_predictive_firstfound_label);
            bindingSet.Bind(firstfoundLabel).For(c => c.Text).To(vm => vm.TaskDateLabel);

            //First found value
            TextView firstfoundValue = view.FindViewById<TextView>(Resource.Id.task_predictive_firstfound_value);
            // The value is formatted by DateTimeShortConverter, and its caption comes from
            // TaskDateLabel.
            bindingSet.Bind(firstfoundValue).For(c => c.Text).To(vm => vm.FirstProblemDate).WithConversion(new DateTimeShortConverter());
        }
        private void BindPredictiveResult(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TirematicsTaskDetailViewModel> bindingSet, View view)
        {
            //Predictive result container
            bindingSet.Bind(view.FindViewById<LinearLayout>(Resource.Id.task_predictive_result)).For(stk => stk.Visibility).To(vm => vm.IsPredictive).WithConversion(new BoolToVisibilityConverter());
            
            //Not present button
            ToggleButton btnNotPresent = view.FindViewById<ToggleButton>(Resource.Id.task_predictive_result_notpresent);
            bindingSet.Bind(btnNotPresent).For(stk => stk.Text).To(vm => vm.NotPresentLabel);
            bindingSet.Bind(btnNotPresent).For(stk => stk.ContentDescription).To(vm => vm.CDNotPresentLabel);
            
            // TextOn and TextOff get the same label, so the caption does not change when the
            // button toggles.
            bindingSet.Bind(btnNotPresent).For(btn => btn.TextOn).To(vm => vm.NotPresentLabel);
            bindingSet.Bind(btnNotPresent).For(btn => btn.TextOff).To(vm => vm.NotPresentLabel);
            // A click runs the view model command. The highlighted state is then driven by the
            // view model's disposition flag on the next line, not by the toggle itself.
            bindingSet.Bind(btnNotPresent).For(btn => btn.BindClick()).To(vm => vm.NotPresentPredictiveTaskCommand);
            bindingSet.Bind(btnNotPresent).For(btn => btn.Selected).To(vm => vm.IsDispositionNotPresentSelected);
            // As with the checkbox, a fixed task disables the button.
            bindingSet.Bind(btnNotPresent).For(btn => btn.Enabled).To(vm => vm.IsFixed).WithConversion(new BooleanReverseValueConverter());


            //ResolvePredictive button
            ToggleButton btnResolvePredictive = view.FindViewById<ToggleButton>(Resource.Id.task_predictive_result_resolved);
            bindingSet.Bind(btnResolvePredictive).For(stk => stk.Text).To(vm => vm.ResolvedLabel);
            bindingSet.Bind(btnResolvePredictive).For(stk => stk.ContentDescription).To(vm => vm.CDResolvedLabel);

            bindingSet.Bind(btnResolvePredictive).For(btn => btn.TextOn).To(vm => vm.ResolvedLabel);
            bindingSet.Bind(btnResolvePredictive).For(btn => btn.TextOff).To(vm => vm.ResolvedLabel);
            // This button follows the same pattern, with its click and selected state tied to the
            // resolved disposition.
            bindingSet.Bind(btnResolvePredictive).For(btn => btn.BindClick()).To(vm => vm.ResolvePredictiveTaskCommand);
            bindingSet.Bind(btnResolvePredictive).For(btn => btn.Selected).To(vm => vm.IsDispositionResolved);
            bindingSet.Bind(btnResolvePredictive).For(btn => btn.Enabled).To(vm => vm.IsFixed).WithConversion(new BooleanReverseValueConverter());


            //Unconfirmed button
            ToggleButton btnUnConfirmed = view.FindViewById<ToggleButton>(Resource.Id.task_predictive_result_unconfirmed);
            bindingSet.Bind(btnUnConfirmed).For(stk => stk.Text).To(vm => vm.UnconfirmedLabel);
            bindingSet.Bind(btnUnConfirmed).For(stk => stk.ContentDescription).To(vm => vm.CDUnconfirmedLabel);

            bindingSet.Bind(btnUnConfirmed).For(btn => btn.TextOn).To(vm => vm.UnconfirmedLabel);
            bindingSet.Bind(btnUnConfirmed).For(btn => btn.TextOff).To(vm => vm.UnconfirmedLabel);
            // The unconfirmed button follows the same pattern, so at most the view model decides
            // which of the three buttons appears selected.
            bindingSet.Bind(btnUnConfirmed).For(btn => btn.BindClick()).To(vm => vm.UnconfirmedPredictiveTaskCommand);
            bindingSet.Bind(btnUnConfirmed).For(btn => btn.Selected).To(vm => vm.IsDispositionUnconfirmed);
            // All three buttons are disabled together when the task is fixed.
            bindingSet.Bind(btnUnConfirmed).For(btn => btn.Enabled).To(vm => vm.IsFixed).WithConversion(new BooleanReverseValueConverter());
        }
    }
}
