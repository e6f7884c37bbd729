/*
 * Shows and edits tire performance-tracking details through MvvmCross, binding rows of the
 * act_yardINSDetails layout to properties and commands on PerformanceTrackingPageViewModel.
 * OnCreate picks a theme, inflates the layout and installs the toolbar as the action bar. It then
 * builds one fluent binding set, and the Bind helpers each add to that set before a single Apply
 * call. The toolbar's home and save items forward to view model commands. Mileage rows and hours
 * rows switch visibility from view model flags, and some display-only rows have their value text
 * disabled in code after binding.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Droid.App.Views;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Views;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.YardCheck
{

    /// <summary>
    /// Orientation and ScreenSize in ConfigurationChanges keep rotation and resize from recreating
    /// the activity, so the bindings built in OnCreate are not rebuilt; the screen is also locked
    /// to portrait. With SingleTop, a launch while this activity is already on top reuses the
    /// instance. The empty Label leaves the on-screen title to the TextView bound to Title in
    /// SetupBindings.
    /// </summary>
    [Activity(Label = "",
        Theme = "@style/Light",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class PerformanceTrackingPageActivity : MvxActivity<PerformanceTrackingPageViewModel>
    {
        /// <summary>
        /// The order of these steps matters: the base call prepares the MvvmCross view model and
        /// binding context, and the theme is set before any view is inflated. The toolbar and
        /// bindings come last because FindViewById only finds views once the content view is set.
        /// </summary>
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            // SetTheme only affects views inflated afterwards, so calling it after SetContentView
            // would leave the layout in the Light theme from the activity attribute.
            StyleView();
            SetContentView(Resource.Layout.act_yardINSDetails);
            // Must run before SetupBindings so the support action bar exists when
            // OnCreateOptionsMenu is later called.
            SetupToolbar();
            SetupBindings();
        }
        /// <summary>
        /// The save branch in OnOptionsItemSelected can only be reached if this menu resource
        /// contains an item with the toolbarItem_save id.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.appBar_yardINS_Details_TripDetail, menu);
            return base.OnCreateOptionsMenu(menu);
        }
        /// <summary>
        /// Any item id other than the two handled here goes straight to the base. The base result
        /// is returned even after one of the commands has run.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // This is the id Android gives the navigation icon once the toolbar is the support
                // action bar. Back is left to the view model's command, and the activity does not
                // finish itself here.
                case Android.Resource.Id.Home:
                    ViewModel.GoBackCommand.Execute();
                    break;

                // Runs the view model's save logic. Any validation or navigation that follows a
                // save happens inside the command, not in this activity.
                case Resource.Id.toolbarItem_save:
                    ViewModel.SaveCommand.Execute();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }
        /// <summary>
        /// The dark setting selects the dark (HeavyIndustry) theme. Every other setting falls back to Light_Tablet,
        /// which replaces the Light theme named on the activity attribute.
        /// </summary>
        private void StyleView()
        {
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Dark)
            {
                SetTheme(Resource.Style.Dark_HeavyIndustry);
            }
            else
            {
                SetTheme(Resource.Style.Light_Tablet);
            }
        }
        /// <summary>
        /// toolbar_appBar must exist in the inflated layout. If it is missing, FindViewById returns
        /// null and the SetNavigationIcon call fails. The icon is set after SetSupportActionBar so
        /// that pressing it arrives as the Home item in OnOptionsItemSelected.
        /// </summary>
        private void SetupToolbar()
        {
            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar_appBar);
            SetSupportActionBar(toolbar);
            toolbar.SetNavigationIcon(Resource.Drawable.appBar_navigation_back);
        }
        /// <summary>
        /// All bindings on the page go into one set. The Bind helpers below only add descriptions
        /// to it, and none of them is live until Apply runs at the end, so any new row binding has
        /// to be added before that call.
        /// </summary>
        private void SetupBindings()
        {
            MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet = this.CreateBindingSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel>();
            bindingSet
               .Bind(FindViewById<TextView>(Resource.Id.textView_yardINS_Details_Title))
               .For(title => title.Text)
               .To(vm => vm.Title);

            // The three section headers share the InputLineItem_Header type and differ only in
            // layout id and the label property they show.
            bindingSet
                .Bind(FindViewById<InputLineItem_Header>(Resource.Id.input_YardINSDetails_Header_RetreadDetails))
                .For(header => header.HeaderText)
                .To(vm => vm.TireDetailsLabel);

            bindingSet
                .Bind(FindViewById<InputLineItem_Header>(Resource.Id.input_YardINSDetails_Header_MountDetails))
                .For(header => header.HeaderText)
                .To(vm => vm.MountDetailsLabel);

            bindingSet
                .Bind(FindViewById<InputLineItem_Header>(Resource.Id.input_YardINSDetails_Header_CurrentDetails))
                .For(x => x.HeaderText)
                .To(vm => vm.CurrentDetailsHeaderLabel);

            // Each helper finds its own control by id and adds that control's descriptions to the
            // shared set.
            BindRetreadControl(bindingSet);
            BindTireSizeControl(bindingSet);
            BindTireBrandControl(bindingSet);
            BindTirePatternControl(bindingSet);
            BindCasing(bindingSet);
            BindTireCostControl(bindingSet);
            BindMountMileageOdometerControl(bindingSet);
            BindMountDateOdometerControl(bindingSet);
            BindOriginalTreadDepthControl(bindingSet);
            BindMountByHoursControl(bindingSet);
            BindCurrentEngineHoursControl(bindingSet);
            BindCurrentVehicleMileage(bindingSet);
            BindCurrentOdometer(bindingSet);
            BindCurrentTreadDepth(bindingSet);

            // Activates every description collected above against the current ViewModel.
            bindingSet
                .Apply();
        }
        /// <summary>
        /// Binds the retread checkbox. IsRetread also drives the casing row's visibility in
        /// BindCasing, so checking this box shows or hides that row.
        /// </summary>
        private void BindRetreadControl(MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet)
        {
            InputLineItem_CheckBox uiRetreadControl = FindViewById<InputLineItem_CheckBox>(Resource.Id.input_YardINSDetails_RetreadCheckBox);

            bindingSet
                .Bind(uiRetreadControl)
                .For(c => c.Label)
                .To(vm => vm.RetreadLabel);

            bindingSet
                .Bind(uiRetreadControl)
                .For(c => c.Checked)
                .To(vm => vm.IsRetread);
        }
        /// <summary>
        /// Shows the current tread depth as display-only. It shares the page-wide Hint property
        /// with most other rows.
        /// </summary>
        private void BindCurrentTreadDepth(MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet)
        {
            InputLineItem_TextView uiCurrentTreadDepthControl = FindViewById<InputLineItem_TextView>(Resource.Id.input_YardINSDetails_CurrentTreadDepth);

            bindingSet
                .Bind(uiCurrentTreadDepthControl)
                .For(c => c.Label)
                .To(vm => vm.TreadDepthLabel);

            bindingSet
                .Bind(uiCurrentTreadDepthControl)
                .For(c => c.Value)
                .To(vm => vm.CurrentTreadDepth);

            bindingSet
                .Bind(uiCurrentTreadDepthControl)
                .For(c => c.Hint)
                .To(vm => vm.Hint);

            // Set once in code rather than bound, so the value text stays disabled whatever the
            // view model does.
            uiCurrentTreadDepthControl.IsValueTextViewEnabled = false;
        }
        /// <summary>
        /// Despite the method name, this row shows a date: its label is CurrentDateLabel and its
        /// value is CurrentOdometerDate, formatted to text by DateFormatConverter. Unlike its
        /// neighbours, it binds no Hint.
        /// </summary>
        private void BindCurrentOdometer(MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet)
        {
            InputLineItem_TextView uiCurrentOdometerControl = FindViewById<InputLineItem_TextView>(Resource.Id.input_YardINSDetails_CurrentAsOf);

            bindingSet
                .Bind(uiCurrentOdometerControl)
                .For(c => c.Label)
                .To(vm => vm.CurrentDateLabel);

            bindingSet
                .Bind(uiCurrentOdometerControl)
                .For(c => c.Value)
                .To(vm => vm.CurrentOdometerDate)
                .WithConversion<DateFormatConverter>();


            uiCurrentOdometerControl.IsValueTextViewEnabled = false;
        }
        /// <summary>
        /// Shows CurrentOdometer as a display-only value. The row appears only while
        /// IsVehicleTrackByMileage holds, and the engine-hours row is its counterpart for
        /// IsVehicleTrackByHours.
        /// </summary>
        private void BindCurrentVehicleMileage(MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet)
        {
            InputLineItem_TextView uiCurrentVehicleMileageControl = FindViewById<InputLineItem_TextView>(Resource.Id.input_YardINSDetails_CurrentMileage);

            bindingSet
                .Bind(uiCurrentVehicleMileageControl)
                .For(c => c.Label)
                .To(vm => vm.CurrentVehicleMileageLabel);

            bindingSet
                .Bind(uiCurrentVehicleMileageControl)
                .For(c => c.Value)
                .To(vm => vm.CurrentOdometer);

            bindingSet
                .Bind(uiCurrentVehicleMileageControl)
                .For(c => c.Hint)
                .To(vm => vm.Hint);

            // Uses the control's own IsVisible property with a plain bool, unlike the mount
            // mileage row, which maps the bool to Android Visibility through a converter.
            bindingSet
                .Bind(uiCurrentVehicleMileageControl)
                .For(c => c.IsVisible)
                .To(vm => vm.IsVehicleTrackByMileage);

            uiCurrentVehicleMileageControl.IsValueTextViewEnabled = false;
        }
        /// <summary>
        /// Counterpart of the current mileage row for vehicles tracked by hours: a display-only
        /// value shown only while IsVehicleTrackByHours holds.
        /// </summary>
        private void BindCurrentEngineHoursControl(MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet)
        {
            InputLineItem_TextView uiCurrentEngineHoursControl = FindViewById<InputLineItem_TextView>(Resource.Id.input_YardINSDetails_CurrentEngineHours);

            bindingSet
                .Bind(uiCurrentEngineHoursControl)
                .For(x => x.Label)
                .To(vm => vm.CurrentEngineHoursLabel);

            bindingSet
                .Bind(uiCurrentEngineHoursControl)
                .For(x => x.Value)
                .To(vm => vm.CurrentEngineHoursValue);

            bindingSet
                .Bind(uiCurrentEngineHoursControl)
                .For(x => x.Hint)
                .To(vm => vm.Hint);

            bindingSet
                .Bind(uiCurrentEngineHoursControl)
                .For(x => x.IsVisible)
                .To(vm => vm.IsVehicleTrackByHours);

            uiCurrentEngineHoursControl.IsValueTextViewEnabled = false;
        }
        /// <summary>
        /// Editable mount-hours entry that appears under the same IsVehicleTrackByHours flag as the
        /// current engine hours row, so the two hours rows show and hide together.
        /// </summary>
        private void BindMountByHoursControl(MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet)
        {
            InputLineItem_EditText uiMountByHoursControl = FindViewById<InputLineItem_EditText>(Resource.Id.input_YardINSDetails_MountByHours);

            bindingSet
                .Bind(uiMountByHoursControl)
                .For(x => x.IsVisible)
                .To(vm => vm.IsVehicleTrackByHours);

            bindingSet
                .Bind(uiMountByHoursControl)
                .For(x => x.Label)
                .To(vm => vm.MountHoursOdometerLabel);

            bindingSet
                .Bind(uiMountByHoursControl)
                .For(x => x.Value)
                .To(vm => vm.MountHoursOdometerValue);

            bindingSet
                .Bind(uiMountByHoursControl)
                .For(x => x.Hint)
                .To(vm => vm.Hint);
        }
        /// <summary>
        /// Editable original tread depth whose keyboard type follows the tread depth unit.
        /// </summary>
        private void BindOriginalTreadDepthControl(MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet)
        {
            InputLineItem_EditText uiOriginalTreadDepthControl = FindViewById<InputLineItem_EditText>(Resource.Id.input_YardINSDetails_OriginalTreadDepth);

            bindingSet
                .Bind(uiOriginalTreadDepthControl)
                .For(x => x.Label)
                .To(vm => vm.OriginalTreadLabel);

            bindingSet
                .Bind(uiOriginalTreadDepthControl)
                .For(x => x.Value)
                .To(vm => vm.OriginalTreadDepthValue);

            bindingSet
                .Bind(uiOriginalTreadDepthControl)
                .For(x => x.Hint)
                .To(vm => vm.Hint);

            // TreadDepthUnitKeyboardConverter turns the view model's unit into the control's input
            // type flag, so a change of unit also changes the keyboard offered for this field.
            bindingSet
                .Bind(uiOriginalTreadDepthControl)
                .For(x => x.InputTypeFlag)
                .To(vm => vm.TreadDepthUnit)
                .WithConversion<TreadDepthUnitKeyboardConverter>();
        }
        /// <summary>
        /// Editable mount mileage, shown under IsVehicleTrackByMileage. It pairs with the current
        /// mileage row the same way the two hours rows pair.
        /// </summary>
        private void BindMountMileageOdometerControl(MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet)
        {
            InputLineItem_EditText uiMountMileageControl = FindViewById<InputLineItem_EditText>(Resource.Id.input_YardINSDetails_MountMileageOdometer);

            // The standard Android Visibility property is bound here, so the bool has to pass
            // through BoolToVisibilityConverter to become a Visibility value.
            bindingSet
                .Bind(uiMountMileageControl)
                .For(c => c.Visibility)
                .To(vm => vm.IsVehicleTrackByMileage)
                .WithConversion<BoolToVisibilityConverter>();

            bindingSet
                .Bind(uiMountMileageControl)
                .For(c => c.Label)
                .To(vm => vm.MountOdometerLabel);

            bindingSet
                .Bind(uiMountMileageControl)
                .For(c => c.Value)
                .To(vm => vm.MountMileageOdometerValue);

            bindingSet
                .Bind(uiMountMileageControl)
                .For(c => c.Hint)
                .To(vm => vm.Hint);
        }
        /// <summary>
        /// Mount date row: the value is a date formatted by DateFormatConverter, and a tap runs
        /// SelectMountDateCommand rather than opening text entry.
        /// </summary>
        private void BindMountDateOdometerControl(MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet)
        {
            InputLineItem_TextView uiMountDateControl = FindViewById<InputLineItem_TextView>(Resource.Id.input_YardINSDetails_MountDateOdometer);


            bindingSet
                .Bind(uiMountDateControl)
                .For(c => c.Label)
                .To(vm => vm.MountDateLabel);

            bindingSet
                .Bind(uiMountDateControl)
                .For(c => c.Value)
                .To(vm => vm.MountDateOdometerValue)
                .WithConversion<DateFormatConverter>();

            bindingSet
                .Bind(uiMountDateControl)
                .For(c => c.Hint)
                .To(vm => vm.Hint);

            // BindClick binds the view's click event, so each tap executes SelectMountDateCommand.
            bindingSet
                .Bind(uiMountDateControl)
                .For(txtView => txtView.BindClick())
                .To(vm => vm.SelectMountDateCommand);
        }
        /// <summary>
        /// Tire size is a picker row with validation. A tap runs SelectTireSizeCommand, and Error
        /// shows SelectedTireSizeTextErrorValue on the row. It is the only picker here whose
        /// editability is bound, through IsTireSizeEditable.
        /// </summary>
        private void BindTireSizeControl(MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet)
        {
            InputLineItem_TextView_Validation uiTireSizeControl = FindViewById<InputLineItem_TextView_Validation>(Resource.Id.input_YardINSDetails_TireSize);

            bindingSet
                .Bind(uiTireSizeControl)
                .For(c => c.IsValueTextViewEnabled)
                .To(vm => vm.IsTireSizeEditable);

            bindingSet
                .Bind(uiTireSizeControl)
                .For(c => c.Label)
                .To(vm => vm.SizeLabel);

            bindingSet
                .Bind(uiTireSizeControl)
                .For(c => c.Value)
                .To(vm => vm.SelectedTireSizeText);

            // The hint reuses SizeLabel rather than the shared Hint, so an empty row shows the
            // field name.
            bindingSet
                .Bind(uiTireSizeControl)
                .For(c => c.Hint)
                .To(vm => vm.SizeLabel);

            bindingSet
                .Bind(uiTireSizeControl)
                .For(txtView => txtView.BindClick())
                .To(vm => vm.SelectTireSizeCommand);

            bindingSet
                .Bind(uiTireSizeControl)
                .For(x => x.Error)
                .To(vm => vm.SelectedTireSizeTextErrorValue);
        }
        /// <summary>
        /// Same picker-with-validation pattern as tire size: the label doubles as the hint, a tap
        /// runs SelectTireBrandCommand and Error shows SelectedTireBrandTextErrorValue. It has no
        /// editability binding.
        /// </summary>
        private void BindTireBrandControl(MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet)
        {
            InputLineItem_TextView_Validation uiTireBrandControl = FindViewById<InputLineItem_TextView_Validation>(Resource.Id.input_YardINSDetails_TireBrand);

            bindingSet
                .Bind(uiTireBrandControl)
                .For(c => c.Label)
                .To(vm => vm.BrandLabel);

            bindingSet
                .Bind(uiTireBrandControl)
                .For(c => c.Value)
                .To(vm => vm.SelectedTireBrandText);

            bindingSet
                .Bind(uiTireBrandControl)
                .For(c => c.Hint)
                .To(vm => vm.BrandLabel);

            bindingSet
                .Bind(uiTireBrandControl)
                .For(txtView => txtView.BindClick())
                .To(vm => vm.SelectTireBrandCommand);

            bindingSet
                .Bind(uiTireBrandControl)
                .For(x => x.Error)
                .To(vm => vm.SelectedTireBrandTextErrorValue);
        }
        /// <summary>
        /// Same pattern as tire brand: the label doubles as the hint, a tap runs
        /// SelectTirePatternCommand and Error shows SelectedTirePatternTextErrorValue.
        /// </summary>
        private void BindTirePatternControl(MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet)
        {
            InputLineItem_TextView_Validation uiTirePatternControl = FindViewById<InputLineItem_TextView_Validation>(Resource.Id.input_YardINSDetails_TirePattern);

            bindingSet
                .Bind(uiTirePatternControl)
                .For(c => c.Label)
                .To(vm => vm.PatternLabel);

            bindingSet
                .Bind(uiTirePatternControl)
                .For(c => c.Value)
                .To(vm => vm.SelectedTirePatternText);

            bindingSet
                .Bind(uiTirePatternControl)
                .For(c => c.Hint)
                .To(vm => vm.PatternLabel);

            bindingSet
                .Bind(uiTirePatternControl)
                .For(txtView => txtView.BindClick())
                .To(vm => vm.SelectTirePatternCommand);

            bindingSet
                .Bind(uiTirePatternControl)
                .For(x => x.Error)
                .To(vm => vm.SelectedTirePatternTextErrorValue);
        }
        /// <summary>
        /// Casing picker, shown only while IsRetread is true, so it follows the retread checkbox.
        /// Unlike the size, brand and pattern rows, it binds no Error.
        /// </summary>
        private void BindCasing(MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet)
        {
            InputLineItem_TextView_Validation uiCasingControl = FindViewById<InputLineItem_TextView_Validation>(Resource.Id.input_YardINSDetails_Casing);

            bindingSet
                .Bind(uiCasingControl)
                .For(c => c.Label)
                .To(vm => vm.CasingLabel);

            bindingSet
                .Bind(uiCasingControl)
                .For(c => c.Value)
                .To(vm => vm.SelectedCasingValue);

            bindingSet
                .Bind(uiCasingControl)
                .For(c => c.Hint)
                .To(vm => vm.CasingLabel);

            bindingSet
                .Bind(uiCasingControl)
                .For(c => c.Visibility)
                .To(vm => vm.IsRetread)
                .WithConversion<BoolToVisibilityConverter>();

            bindingSet
                .Bind(uiCasingControl)
                .For(txtView => txtView.BindClick())
                .To(vm => vm.SelectCasingCommand);
        }
        /// <summary>
        /// Editable tire cost with the page-wide Hint. It is bound last in SetupBindings.
        /// </summary>
        private void BindTireCostControl(MvxFluentBindingDescriptionSet<PerformanceTrackingPageActivity, PerformanceTrackingPageViewModel> bindingSet)
        {
            InputLineItem_EditText uiTireCostControl = FindViewById<InputLineItem_EditText>(Resource.Id.input_YardINSDetails_TireCost);

            bindingSet
                .Bind(uiTireCostControl)
                .For(x => x.Label)
                .To(vm => vm.TireCostLabel);

            bindingSet
                .Bind(uiTireCostControl)
                .For(x => x.Value)
                .To(vm => vm.TireCostValue);

            bindingSet
                .Bind(uiTireCostControl)
                .For(x => x.Hint)
                .To(vm => vm.Hint);

            // Set directly in code and not bound, so this row's divider stays hidden for the life
            // of the activity.
            uiTireCostControl.ShowDivider = false;
        }
    }
}
