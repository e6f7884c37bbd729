/*
 * Shows one tracked tire's inspection item as an Android row built from a layout resource and
 * bound to a TrackedTireInspectionItemViewModel. The constructor stores the view model, subscribes
 * to its PropertyChanged, inflates the layout into this LinearLayout, and then sets the binding
 * DataContext. Setting the DataContext runs the action queued by DelayBind, and that action
 * creates and applies every declarative binding. Task rows are not bound this way: they are
 * rebuilt by hand whenever the view model raises a TaskDetails change. The PropertyChanged
 * subscription is removed on detach and added again on attach.
 */
using Android.Content;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using System;
using System.ComponentModel;
using Android.Views;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Views
{
    /// <summary>
    /// Owns its own binding context, so CreateBindingSet and DelayBind called on this view use the
    /// context created in Initialize and not a parent's.
    /// </summary>
    public class TrackerVehicleDetailMountingPosition : LinearLayout, IMvxBindingContextOwner
    {
        /// <summary>
        /// Set once in the constructor and never reassigned. Every binding and the task-row rebuild
        /// read from this instance.
        /// </summary>
        TrackedTireInspectionItemViewModel ViewModel { get; set; }

        /// <summary>
        /// Null until Initialize runs. BindingContext returns it and offers no way to replace it.
        /// </summary>
        IMvxAndroidBindingContext bindingContext;

        public TrackerVehicleDetailMountingPosition(Context context, TrackedTireInspectionItemViewModel viewModel) : base(context)
        {
            this.ViewModel = viewModel;
            this.ViewModel.PropertyChanged += OnPropertyChanged;

            // Must run before the DataContext assignment below, because that assignment goes
            // through the binding context Initialize creates.
            this.Initialize(context);

            // Assigning the DataContext triggers the action queued by DelayBind in Initialize, so
            // all bindings are built and applied at this point.
            this.BindingContext.DataContext = (object)this.ViewModel;
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Removing before adding keeps exactly one subscription. The constructor has already
            // subscribed, so without the removal the first attach would register the handler twice
            // and rebuild the task rows twice per change. Removing a handler that is not
            // registered does nothing.
            this.ViewModel.PropertyChanged -= OnPropertyChanged;
            this.ViewModel.PropertyChanged += OnPropertyChanged;
        }

        protected override void OnDetachedFromWindow()
        {
            // Detaching drops the handler so the view model stops calling into a row that is off
            // screen. The next attach registers it again.
            this.ViewModel.PropertyChanged -= OnPropertyChanged;
            base.OnDetachedFromWindow();
        }

        public IMvxBindingContext BindingContext
        { 
            get
            {
                return bindingContext;
            }
            set
            {
                // The binding context is fixed once Initialize creates it. Any attempt to assign
                // it fails at runtime.
                throw new NotImplementedException("BindingContext is readonly in the list item");
            }
        }

        private void Initialize(Context context)
        {
            // The context must implement IMvxLayoutInflaterHolder, otherwise this cast throws
            // InvalidCastException. No data source is passed here, because the DataContext is
            // assigned at the end of the constructor.
            bindingContext = new MvxAndroidBindingContext(context, (IMvxLayoutInflaterHolder)context, null);

            var inflater = context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;

            // Inflating with this view as root adds the layout's contents as children of this
            // LinearLayout, and Android then returns the root itself. So view here is this, and
            // FindViewById on either one searches the same tree.
            var view = inflater.Inflate(Resource.Layout.view_ascr_tracker_tire_wear_mounting_position, this);

            // The queued action does not run now. It runs once the DataContext is set, which means
            // the bindings are built after the layout exists.
            this.DelayBind(
                () =>
                {
                    // A single set collects the bindings from all six helpers, so they are
                    // registered together by one Apply call.
                    var set = this.CreateBindingSet<TrackerVehicleDetailMountingPosition, TrackedTireInspectionItemViewModel>();

                    this.BindTireHeadings(set, view);
                    this.BindTireDetailsSection(set, view);
                    this.BindTreadPressure(set, view);
                    this.BindIssues(set, view);
                    this.BindStatusIcons(set, view);
                    this.BindTasks(set, view);

                    // Without Apply, none of the bindings described above would take effect.
                    set.Apply();
                });
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to an exact "TaskDetails" name. All other property changes are left to
            // the declarative bindings.
            if (e.PropertyName.Equals("TaskDetails"))
            {
                var taskContainer = FindViewById<LinearLayout>(Resource.Id.trackerVehicleDetailTireMountingPositionTasks);
                // Clearing first stops repeated TaskDetails notifications from stacking duplicate
                // rows. An empty TaskDetails leaves the container empty.
                taskContainer.RemoveAllViews();

                // Adds one TrackerVehicleDetailMountingPositionTask per item, in the collection's
                // enumeration order.
                foreach (var task in this.ViewModel.TaskDetails)
                {
                    var tiresView = new TrackerVehicleDetailMountingPositionTask(Context, task);
                    taskContainer.AddView(tiresView);
                }
            }
        }

        /// <summary>
        /// Binds the header row: the position description, the casing heading and the tire number.
        /// Both text views take their colour from TireNumber.
        /// </summary>
        private void BindTireHeadings(MvxFluentBindingDescriptionSet<TrackerVehicleDetailMountingPosition, TrackedTireInspectionItemViewModel> bindingSet, View view)
        {
            var txtTireInfoPositionValue = view.FindViewById<TextView>(Resource.Id.txtTireInfoPositionValue);
            bindingSet.Bind(txtTireInfoPositionValue).For(c => c.Text).To(vm => vm.MountingPositionDescription);

            var txtTireInfoSerialValueHeading = view.FindViewById<TextView>(Resource.Id.txtTireInfoSerialValueHeading);
            bindingSet.Bind(txtTireInfoSerialValueHeading)
                .For(c => c.Text).To(vm => vm.TireCasingDescription)
                .WithConversion(new EmptyValueConverter());

            // The heading's colour is keyed to TireNumber, not to its own TireCasingDescription
            // text, so the heading and the serial value switch to placeholder colouring together.
            bindingSet.Bind(txtTireInfoSerialValueHeading)
                .For(c => c.BindTextColor()).To(vm => vm.TireNumber)
                .WithConversion(new StringToPlaceholderColorConverter());

            var txtTireInfoSerialValue = view.FindViewById<TextView>(Resource.Id.txtTireInfoSerialValue);
            bindingSet.Bind(txtTireInfoSerialValue)
                .For(c => c.Text).To(vm => vm.TireNumber)
                .WithConversion(new EmptyValueConverter());

            bindingSet.Bind(txtTireInfoSerialValue)
                .For(c => c.BindTextColor()).To(vm => vm.TireNumber)
                .WithConversion(new StringToPlaceholderColorConverter());
        }

        /// <summary>
        /// Binds the extra-details panel together with the miles and hours blocks. Each numeric
        /// value's colour comes from the same property as its text.
        /// </summary>
        private void BindTireDetailsSection(MvxFluentBindingDescriptionSet<TrackerVehicleDetailMountingPosition, TrackedTireInspectionItemViewModel> bindingSet, View view)
        {
            var layTireInspectionDetailMask = view.FindViewById<LinearLayout>(Resource.Id.layTireInspectionDetailMask);

            // The mask and the details layout both follow IsExtraTireDetailsVisible, so they are
            // always shown and hidden together.
            bindingSet.Bind(layTireInspectionDetailMask).For(c => c.BindVisible()).To(vm => vm.IsExtraTireDetailsVisible);
            bindingSet.Bind(view.FindViewById<LinearLayout>(Resource.Id.layTireInspectionDetails)).For(c => c.BindVisible()).To(vm => vm.IsExtraTireDetailsVisible);

            var txtTireDetailsSecondaryIdHeading = view.FindViewById<TextView>(Resource.Id.txtTireDetailsSecondaryIdHeading);
            bindingSet.Bind(txtTireDetailsSecondaryIdHeading).For(c => c.Text).To(vm => vm.SecondaryIdLabel);

            var txtTireDetailsSecondaryIdValue = view.FindViewById<TextView>(Resource.Id.txtTireDetailsSecondaryIdValue);
            bindingSet.Bind(txtTireDetailsSecondaryIdValue)
                .For(c => c.Text).To(vm => vm.SecondaryIdValue)
                .WithConversion(new EmptyValueConverter());

            bindingSet.Bind(txtTireDetailsSecondaryIdValue)
                .For(c => c.BindTextColor()).To(vm => vm.SecondaryIdValue)
                .WithConversion(new StringToPlaceholderColorConverter());

            var txtTireDetailsFitmentDateHeading = view.FindViewById<TextView>(Resource.Id.txtTireDetailsFitmentDateHeading);
            bindingSet.Bind(txtTireDetailsFitmentDateHeading).For(c => c.Text).To(vm => vm.FitmentDateLabel);

            var txtTireDetailsFitmentDateValue = view.FindViewById<TextView>(Resource.Id.txtTireDetailsFitmentDateValue);
            // The fitment date text is shown as the view model supplies it. Only its colour is
            // converted.
            bindingSet.Bind(txtTireDetailsFitmentDateValue).For(c => c.Text).To(vm => vm.FitmentDateValue);

            bindingSet.Bind(txtTireDetailsFitmentDateValue)
                .For(c => c.BindTextColor()).To(vm => vm.FitmentDateValue)
                .WithConversion(new StringToPlaceholderColorConverter());

            var trackedMilesBlock = view.FindViewById<LinearLayout>(Resource.Id.layTireInspectionTrackedMiles);
            // IsVehicleTrackByMiles and IsVehicleTrackByHours are separate flags. The miles and
            // hours blocks are shown independently, so both or neither can be visible at once.
            bindingSet.Bind(trackedMilesBlock).For(c => c.Visibility).To(vm => vm.IsVehicleTrackByMiles).WithConversion(new BoolToVisibilityToInvisibilityConverter());

            var txtTireDetailsTotalMilesHeading = view.FindViewById<TextView>(Resource.Id.txtTireDetailsTotalMilesHeading);
            bindingSet.Bind(txtTireDetailsTotalMilesHeading).For(c => c.Text).To(vm => vm.TotalMilesLabel);

            var txtTireDetailsTotalMilesValue = view.FindViewById<TextView>(Resource.Id.txtTireDetailsTotalMilesValue);
            bindingSet.Bind(txtTireDetailsTotalMilesValue).For(c => c.Text).To(vm => vm.TotalMilesValue);

            // Numeric values use NumericToPlaceholderColorConverter, while string values above use
            // StringToPlaceholderColorConverter.
            bindingSet.Bind(txtTireDetailsTotalMilesValue)
                .For(c => c.BindTextColor()).To(vm => vm.TotalMilesValue)
                .WithConversion(new NumericToPlaceholderColorConverter());

            var txtTireDetailsTotalMilesUnits = view.FindViewById<TextView>(Resource.Id.txtTireDetailsTotalMilesUnits);
            bindingSet.Bind(txtTireDetailsTotalMilesUnits).For(c => c.Text).To(vm => vm.DistanceUnitOfMeasure);

            var trackedHoursBlock = view.FindViewById<LinearLayout>(Resource.Id.layTireInspectionTrackedHours);
            bindingSet.Bind(trackedHoursBlock).For(c => c.Visibility).To(vm => vm.IsVehicleTrackByHours).WithConversion(new BoolToVisibilityToInvisibilityConverter());

            var txtTireDetailsTotalHoursHeading = view.FindViewById<TextView>(Resource.Id.txtTireDetailsTotalHoursHeading);
            bindingSet.Bind(txtTireDetailsTotalHoursHeading).For(c => c.Text).To(vm => vm.TotalHoursLabel);

            var txtTireDetailsTotalHoursValue = view.FindViewById<TextView>(Resource.Id.txtTireDetailsTotalHoursValue);
            bindingSet.Bind(txtTireDetailsTotalHoursValue).For(c => c.Text).To(vm => vm.TotalHoursValue);

            bindingSet.Bind(txtTireDetailsTotalHoursValue)
                .For(c => c.BindTextColor()).To(vm => vm.TotalHoursValue)
                .WithConversion(new NumericToPlaceholderColorConverter());

            var txtTireDetailsTotalHoursUnits = view.FindViewById<TextView>(Resource.Id.txtTireDetailsTotalHoursUnits);
            bindingSet.Bind(txtTireDetailsTotalHoursUnits).For(c => c.Text).To(vm => vm.HoursUnitOfMeasure);
        }

        /// <summary>
        /// MinRTD and PressureValue each drive two bindings: text through their own value converter
        /// and colour through NumericToPlaceholderColorConverter.
        /// </summary>
        private void BindTreadPressure(MvxFluentBindingDescriptionSet<TrackerVehicleDetailMountingPosition, TrackedTireInspectionItemViewModel> bindingSet, View view)
        {
            var txtTireInfoLowestTreadDepthHeading = view.FindViewById<TextView>(Resource.Id.txtTireInfoLowestTreadDepthHeading);
            bindingSet.Bind(txtTireInfoLowestTreadDepthHeading).For(c => c.Text).To(vm => vm.LowestTreadDepthLabel);

            var txtTireInfoLowestTreadDepthValue = view.FindViewById<TextView>(Resource.Id.txtTireInfoLowestTreadDepthValue);
            bindingSet.Bind(txtTireInfoLowestTreadDepthValue).For(c => c.BindTextColor()).To(vm => vm.MinRTD).WithConversion(new NumericToPlaceholderColorConverter());
            bindingSet.Bind(txtTireInfoLowestTreadDepthValue).For(c => c.Text).To(vm => vm.MinRTD).WithConversion(new TreadDepthValueConverter());

            var txtTireInfoPressureValueHeading = view.FindViewById<TextView>(Resource.Id.txtTireInfoPressureValueHeading);
            bindingSet.Bind(txtTireInfoPressureValueHeading).For(c => c.Text).To(vm => vm.PressureLabel);

            var txtTireInfoPressureValue = view.FindViewById<TextView>(Resource.Id.txtTireInfoPressureValue);

            bindingSet.Bind(txtTireInfoPressureValue).For(c => c.Text).To(vm => vm.PressureValue).WithConversion(new PressureValueConverter());
            bindingSet.Bind(txtTireInfoPressureValue).For(c => c.BindTextColor()).To(vm => vm.PressureValue).WithConversion(new NumericToPlaceholderColorConverter());
        }

        /// <summary>
        /// Binds the status strip colour and two tappable text views. One starts the individual
        /// position inspection and the other opens the tire details. Each has its own visibility
        /// flag and text.
        /// </summary>
        private void BindStatusIcons(MvxFluentBindingDescriptionSet<TrackerVehicleDetailMountingPosition, TrackedTireInspectionItemViewModel> bindingSet, View view)
        {
            var vehicleDefinitionStatusIndicator = view.FindViewById<View>(Resource.Id.layTireWearStatusIndicatorNone);
            // StatusColor is a hex string that HexToColorConverter turns into the background
            // colour.
            bindingSet.Bind(vehicleDefinitionStatusIndicator).For(c => c.BindBackgroundColor()).To(vm => vm.StatusColor).WithConversion(new HexToColorConverter());

            var txtTireWearNone = view.FindViewById<TextView>(Resource.Id.txtTireWearNone);
            // The inspection tap target is shown only through IsTireEditable. Its click command
            // stays bound even when the flag hides it.
            bindingSet.Bind(txtTireWearNone).For(c => c.Visibility).To(vm => vm.IsTireEditable).WithConversion(new BoolToVisibilityToInvisibilityConverter());

            bindingSet.Bind(txtTireWearNone).For(c => c.BindClick()).To(vm => vm.IndividualMountingPositionInspectionCommand);

            bindingSet.Bind(txtTireWearNone).For(c => c.Text).To(vm => vm.EditTireIcon);

            ImageView editTireImage = view.FindViewById<ImageView>(Resource.Id.imgTireWearEdit);
            bindingSet.Bind(editTireImage).For(c => c.Visibility).To(vm => vm.IsTirematicsIconVisible).WithConversion(new BoolToVisibilityToInvisibilityConverter());

            // Looked up through this rather than view. Both refer to the same inflated tree, so
            // the lookup finds the same control.
            TextView vehicleDefinitionStatusText = FindViewById<TextView>(Resource.Id.txtTireWearDetailLink);
            bindingSet.Bind(vehicleDefinitionStatusText).For(c => c.Visibility).To(vm => vm.IsDetailLinkVisible).WithConversion(new BoolToVisibilityToInvisibilityConverter());

            bindingSet.Bind(vehicleDefinitionStatusText).For(c => c.BindClick()).To(vm => vm.GoToTireDetails);

            bindingSet.Bind(vehicleDefinitionStatusText).For(x => x.Text).To(vm => vm.GoToTireDetailIcon);
        }

        /// <summary>
        /// Binds the issues block: its label, the latest damage name and the last inspection date.
        /// </summary>
        private void BindIssues(MvxFluentBindingDescriptionSet<TrackerVehicleDetailMountingPosition, TrackedTireInspectionItemViewModel> bindingSet, View view)
        {
            var indicatorwIssuesBlock = view.FindViewById<LinearLayout>(Resource.Id.layTireWearStatusIndicatorIssues);
            // Uses BoolToVisibilityConverter, unlike the other visibility bindings in this view,
            // which use BoolToVisibilityToInvisibilityConverter.
            bindingSet.Bind(indicatorwIssuesBlock).For(c => c.Visibility).To(vm => vm.HasDisplayableCondition).WithConversion(new BoolToVisibilityConverter());

            var txtTireWearIssueType = view.FindViewById<TextView>(Resource.Id.txtTireWearIssueType);
            bindingSet.Bind(txtTireWearIssueType).For(c => c.Text).To(vm => vm.IssuesLabel);

            var txtTireWearIssueTitle = view.FindViewById<TextView>(Resource.Id.txtTireWearIssueTitle);
            bindingSet.Bind(txtTireWearIssueTitle).For(c => c.Text).To(vm => vm.LatestDamageName);

            var txtTireWearIssueInspected = view.FindViewById<TextView>(Resource.Id.txtTireWearIssueInspected);
            bindingSet.Bind(txtTireWearIssueInspected).For(c => c.Text).To(vm => vm.InspectedLabel);

            var txtTireWearIssueDate = view.FindViewById<TextView>(Resource.Id.txtTireWearIssueDate);
            bindingSet.Bind(txtTireWearIssueDate)
                .For(c => c.Text).To(vm => vm.LastInspectionDate)
                .WithConversion(new DateTimeShortConverter());
        }

        /// <summary>
        /// Binds only the tasks block's visibility and its label. The task rows inside it are
        /// created in OnPropertyChanged.
        /// </summary>
        private void BindTasks(MvxFluentBindingDescriptionSet<TrackerVehicleDetailMountingPosition, TrackedTireInspectionItemViewModel> bindingSet, View view)
        {
            var indicatorwTasksBlock = view.FindViewById<LinearLayout>(Resource.Id.layTireWearStatusIndicatorTasks);
            bindingSet.Bind(indicatorwTasksBlock).For(c => c.BindVisible()).To(vm => vm.HasTasks);

            var txtTireWearTaskType = view.FindViewById<TextView>(Resource.Id.txtTireWearTaskType);
            bindingSet.Bind(txtTireWearTaskType).For(c => c.Text).To(vm => vm.TasksLabel);
        }
    }
}
