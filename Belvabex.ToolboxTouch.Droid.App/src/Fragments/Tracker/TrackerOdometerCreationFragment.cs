/*
 * A non-cancelable dialog for entering a new odometer reading, with a date row and separate
 * mileage and hours sections that the view model shows or hides. OnCreateView inflates the layout
 * and wires the toolbar: the back icon goes to HandleOnBackPressed and the checkmark goes to
 * OnOptionsItemSelected. OnViewCreated then builds one binding set, fills it through the section
 * helpers and applies it once. Both save and back hide the soft keyboard before running a view
 * model command. Bindings can only be built after inflation, because every helper looks up its
 * controls in the inflated view.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.OdometerCreation;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views;
using Belvabex.Common.App.Core;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    /// <summary>
    /// The presentation attribute makes the MvvmCross presenter show this view as a dialog
    /// fragment. Register gives the Java peer class a fixed name.
    /// </summary>
    [MvxDialogFragmentPresentation]
    [Register(nameof(TrackerOdometerCreationFragment))]
    public class TrackerOdometerCreationFragment : MvxDialogFragment<IOdometerCreationViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// This is the layout inflated in OnCreateView. Every Resource.Id looked up in the binding
        /// helpers must exist in this layout.
        /// </summary>
        int FragmentId => Resource.Layout.fragment_tracker_odometer_creation;

        public TrackerOdometerCreationFragment()
        {
        }

        /// <summary>
        /// The Xamarin.Android runtime calls this constructor when it wraps an existing Java
        /// instance of this fragment.
        /// </summary>
        protected TrackerOdometerCreationFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is discarded. The view returned is the one produced by
            // BindingInflate below.
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflating through the binding extension ties the layout to the fragment's binding
            // context. The null root means no parent layout params are applied at inflation time.
            var view = this.BindingInflate(FragmentId, null);
            HasOptionsMenu = true;
            SetMenuVisibility(true);
            // A non-cancelable dialog is not dismissed by the system back key or by an outside
            // tap. Closing goes through the toolbar back icon and GoBackCommand.
            Cancelable = false;

            var toolbar = view.FindViewById<Toolbar>(Resource.Id.fragment_tracker_odometer_creation_toolbar_include);
            toolbar.InflateMenu(Resource.Menu.menu_checkmark);
            toolbar.SetNavigationIcon(Resource.Drawable.ic_Back);
            // The toolbar belongs to this dialog's own layout, so its navigation click has to be
            // routed explicitly to the back handler.
            toolbar.NavigationClick += (s, e) => HandleOnBackPressed();
            // Taps on this standalone toolbar's menu are forwarded by hand so that the checkmark
            // reaches the same handler as options menu items.
            toolbar.MenuItemClick += (s, e) => this.OnOptionsItemSelected(e.Item);
            // The fragment instance is kept across configuration changes. In that case
            // savedInstanceState is non-null when OnViewCreated runs again.
            RetainInstance = true;

            return view;
        }

        /// <summary>
        /// This is async void so the lifecycle callback can await. The base framework does not wait
        /// for it, so in the restore case the bindings are set up after this method has already
        /// returned.
        /// </summary>
        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // When state is being restored, for example after a rotation, binding setup is
            // deferred by 500 ms. On a first open the bundle is null and the bindings are applied
            // immediately. The continuation resumes on the UI thread's context, so touching views
            // afterwards is still done on that thread.
            if (savedInstanceState != null)
            {
                await Task.Delay(500);
            }

            SetupBindings(view);
        }

        /// <summary>
        /// Only the checkmark item is handled here. SaveCommand is started without being awaited,
        /// so the method returns while the save is still running. Every item, handled or not, also
        /// falls through to the base implementation, and its result is returned.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_checkmark:
                    HideKeyboard();
                    ViewModel.SaveCommand.ExecuteAsync();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void SetupBindings(View view)
        {
            // A single set collects every binding and is typed against the concrete view model, so
            // the property expressions below resolve against OdometerCreationViewModel. Nothing
            // becomes live until Apply is called at the end. Any binding added to the set after
            // Apply would not take effect.
            var bindingSet = this.CreateBindingSet<TrackerOdometerCreationFragment, OdometerCreationViewModel>();

            // Setup section header
            bindingSet
                .Bind(view.FindViewById<TextView>(Resource.Id.fragment_tracker_odometer_creation_subheader_txt))
                .To(vm => vm.TitleText);

            // Odometer Date
            BindOdometerDate(bindingSet, view);

            // Mileage fields
            BindMileageFields(bindingSet, view);

            // Hours fields
            BindHoursFields(bindingSet, view);

            bindingSet.Apply();
        }

        /// <summary>
        /// Three bindings drive the date row: the label text, the formatted date value and the
        /// row's visibility.
        /// </summary>
        private void BindOdometerDate(MvxFluentBindingDescriptionSet<TrackerOdometerCreationFragment, OdometerCreationViewModel> bindingSet, View view)
        {
            // odometer date lable text heading
            bindingSet
                .Bind(view.FindViewById<InputLineItem_TextView>(Resource.Id.fragment_tracker_odometer_creation_date))
                .For(control => control.Label)
                .To(vm => vm.DateText);

            // ShortDateFormatConverter turns the OdometerDate value into the text shown in the
            // row.
            bindingSet
                .Bind(view.FindViewById<InputLineItem_TextView>(Resource.Id.fragment_tracker_odometer_creation_date))
                .For(control => control.Value)
                .To(vm => vm.OdometerDate).WithConversion<ShortDateFormatConverter>();

            // The same id is looked up again as a LinearLayout so that its Visibility can be
            // bound. When ShowDateSection is false, BoolToVisibilityConverter hides the row.
            bindingSet
                .Bind(view.FindViewById<LinearLayout>(Resource.Id.fragment_tracker_odometer_creation_date))
                .For(control => control.Visibility)
                .To(vm => vm.ShowDateSection).WithConversion<BoolToVisibilityConverter>();
        }

        /// <summary>
        /// The mileage container is shown only when IsVehicleTrackByMileage is true. The four
        /// helpers then bind the individual controls inside it, and their bindings are applied
        /// whether or not the container is visible.
        /// </summary>
        void BindMileageFields(MvxFluentBindingDescriptionSet<TrackerOdometerCreationFragment, OdometerCreationViewModel> bindingSet, View view)
        {
            bindingSet
                .Bind(view.FindViewById<LinearLayout>(Resource.Id.fragment_tracker_odometer_creation_mileage_container_include))
                .For(c => c.Visibility)
                .To(vm => vm.IsVehicleTrackByMileage).WithConversion<BoolToVisibilityConverter>();

            BindMileageOdometerField(bindingSet, view);
            BindMileageEstimatedField(bindingSet, view);
            BindMileageReplacedField(bindingSet, view);
            BindMileageCannotReadField(bindingSet, view);
        }

        /// <summary>
        /// Binds the current mileage entry: its label, its value, its enabled state and its
        /// validation error.
        /// </summary>
        private void BindMileageOdometerField(MvxFluentBindingDescriptionSet<TrackerOdometerCreationFragment, OdometerCreationViewModel> bindingSet, View view)
        {
            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_mileage_odometer))
                .For(lineItem => lineItem.Label)
                .To(vm => vm.CurrentOdometerLabel);

            // NullableValueConverter sits between the nullable Odometer property and the field's
            // value. Without it, an empty field would have no value to map to.
            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_mileage_odometer))
                .For(lineItem => lineItem.Value)
                .To(vm => vm.Odometer).WithConversion<NullableValueConverter>();

            // The reverse converter disables the field while CannotReadMileage is true. For
            // example, tapping the can't-read button sets it to true, the converter yields false,
            // and the field becomes read-only.
            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_mileage_odometer))
                .For(control => control.IsEnabled)
                .To(vm => vm.CannotReadMileage).WithConversion<BooleanReverseValueConverter>();

            // The error text is read from the view model's Errors indexer under the key
            // "Odometer". That key must match the one the view model uses when it stores a
            // validation message.
            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_mileage_odometer))
                .For(layout => layout.Error)
                .To(vm => vm.Errors["Odometer"]);
        }

        /// <summary>
        /// Binds the "odometer replaced" checkbox. Its Checked state drives the estimated old
        /// mileage field bound below.
        /// </summary>
        private void BindMileageReplacedField(MvxFluentBindingDescriptionSet<TrackerOdometerCreationFragment, OdometerCreationViewModel> bindingSet, View view)
        {
            // replaced mileage label heading
            bindingSet
                .Bind(view.FindViewById<InputLineItem_CheckBox>(Resource.Id.fragment_tracker_odometer_creation_replaced_mileage))
                .For(lineItem => lineItem.Label)
                .To(vm => vm.ReplacedOdometerLabel);

            // replaced mileage checked
            bindingSet
                .Bind(view.FindViewById<InputLineItem_CheckBox>(Resource.Id.fragment_tracker_odometer_creation_replaced_mileage))
                .For(lineItem => lineItem.Checked)
                .To(vm => vm.IsMileageReplaced);

            // BindVisible maps the bool directly onto visibility, so no converter is needed.
            // AllowsReplacedControls also governs the hours checkbox.
            bindingSet
                .Bind(view.FindViewById<InputLineItem_CheckBox>(Resource.Id.fragment_tracker_odometer_creation_replaced_mileage))
                .For(lineItem => lineItem.BindVisible())
                .To(vm => vm.AllowsReplacedControls);
        }

        /// <summary>
        /// The estimated old mileage field is both enabled and visible only while IsMileageReplaced
        /// is true. Checking the replaced box therefore reveals it, and unchecking the box hides it
        /// again.
        /// </summary>
        private void BindMileageEstimatedField(MvxFluentBindingDescriptionSet<TrackerOdometerCreationFragment, OdometerCreationViewModel> bindingSet, View view)
        {
            bindingSet
                .Bind(view
                    .FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_estimated_odometer))
                .For(lineItem => lineItem.Label)
                .To(vm => vm.EstimatedOldReadingLabel);

            // Unlike Odometer, this value is bound without NullableValueConverter.
            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_estimated_odometer))
                .For(lineItem => lineItem.Value)
                .To(vm => vm.EstimatedOldMileage);

            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_estimated_odometer))
                .For(control => control.IsEnabled)
                .To(vm => vm.IsMileageReplaced);

            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_estimated_odometer))
                .For(control => control.IsVisible)
                .To(vm => vm.IsMileageReplaced);

            // The validation message for this field comes from the Errors key
            // "EstimatedOldMileage".
            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_estimated_odometer))
                .For(layout => layout.Error)
                .To(vm => vm.Errors["EstimatedOldMileage"]);
        }

        /// <summary>
        /// Binds the can't-read mileage button: the view model supplies its text and click command.
        /// Selected mirrors CannotReadMileage, so the button looks pressed while the odometer field
        /// is disabled.
        /// </summary>
        private void BindMileageCannotReadField(MvxFluentBindingDescriptionSet<TrackerOdometerCreationFragment, OdometerCreationViewModel> bindingSet, View view)
        {
            bindingSet
                .Bind(view.FindViewById<Button>(Resource.Id.fragment_tracker_odometer_creation_cant_read_mileage_btn))
                .For(control => control.BindText())
                .To(vm => vm.CannotReadOdometerLabel);

            bindingSet
                .Bind(view.FindViewById<Button>(Resource.Id.fragment_tracker_odometer_creation_cant_read_mileage_btn))
                .For(control => control.BindClick())
                .To(vm => vm.CannotReadOdometerCommand);

            bindingSet
                .Bind(view.FindViewById<Button>(Resource.Id.fragment_tracker_odometer_creation_cant_read_mileage_btn))
                .For(c => c.Selected)
                .To(vm => vm.CannotReadMileage);
        }

        /// <summary>
        /// The hours section mirrors the mileage section. It is shown when IsVehicleTrackByHours is
        /// true and is bound through four helpers of the same shape.
        /// </summary>
        private void BindHoursFields(MvxFluentBindingDescriptionSet<TrackerOdometerCreationFragment, OdometerCreationViewModel> bindingSet, View view)
        {
            bindingSet
                .Bind(view.FindViewById<LinearLayout>(Resource.Id.fragment_tracker_odometer_creation_hours_container_include))
                .For(c => c.Visibility)
                .To(vm => vm.IsVehicleTrackByHours).WithConversion<BoolToVisibilityConverter>();

            BindHoursOdometerField(bindingSet, view);
            BindHoursEstimatedField(bindingSet, view);
            BindHoursReplacedField(bindingSet, view);
            BindHoursCannotReadField(bindingSet, view);
        }

        /// <summary>
        /// Binds the current hours entry: its label, its nullable value, its enabled state and its
        /// validation error.
        /// </summary>
        private void BindHoursOdometerField(MvxFluentBindingDescriptionSet<TrackerOdometerCreationFragment, OdometerCreationViewModel> bindingSet, View view)
        {
            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_hours_odometer))
                .For(lineItem => lineItem.Label)
                .To(vm => vm.CurrentHoursLabel);

            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_hours_odometer))
                .For(lineItem => lineItem.Value)
                .To(vm => vm.OdometerByHours).WithConversion<NullableValueConverter>();

            // This passes a converter instance rather than the generic form used for mileage. The
            // effect is the same: the field is disabled while CannotReadHours is true.
            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_hours_odometer))
                .For(control => control.IsEnabled)
                .To(vm => vm.CannotReadHours).WithConversion(new BooleanReverseValueConverter());

            // The validation message for this field comes from the Errors key "OdometerByHours".
            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_hours_odometer))
                .For(layout => layout.Error)
                .To(vm => vm.Errors["OdometerByHours"]);
        }

        /// <summary>
        /// Binds the "hours replaced" checkbox. Its visibility is governed by the same
        /// AllowsReplacedControls flag as the mileage checkbox.
        /// </summary>
        private void BindHoursReplacedField(MvxFluentBindingDescriptionSet<TrackerOdometerCreationFragment, OdometerCreationViewModel> bindingSet, View view)
        {
            bindingSet
                .Bind(view.FindViewById<InputLineItem_CheckBox>(Resource.Id.fragment_tracker_odometer_creation_replaced_hours))
                .For(lineItem => lineItem.Label)
                .To(vm => vm.ReplacedHoursLabel);

            bindingSet
                .Bind(view.FindViewById<InputLineItem_CheckBox>(Resource.Id.fragment_tracker_odometer_creation_replaced_hours))
                .For(lineItem => lineItem.Checked)
                .To(vm => vm.IsHoursReplaced);

            bindingSet
                .Bind(view.FindViewById<InputLineItem_CheckBox>(Resource.Id.fragment_tracker_odometer_creation_replaced_hours))
                .For(lineItem => lineItem.BindVisible())
                .To(vm => vm.AllowsReplacedControls);
        }

        /// <summary>
        /// The estimated old hours field appears and accepts input only while IsHoursReplaced is
        /// true. Its value is bound without a converter.
        /// </summary>
        private void BindHoursEstimatedField(MvxFluentBindingDescriptionSet<TrackerOdometerCreationFragment, OdometerCreationViewModel> bindingSet, View view)
        {
            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_estimated_hours))
                .For(lineItem => lineItem.Label)
                .To(vm => vm.EstimatedOldReadingHoursLabel);

            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_estimated_hours))
                .For(lineItem => lineItem.Value)
                .To(vm => vm.EstimatedOldHours);

            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_estimated_hours))
                .For(control => control.IsEnabled)
                .To(vm => vm.IsHoursReplaced);

            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_estimated_hours))
                .For(control => control.IsVisible)
                .To(vm => vm.IsHoursReplaced);

            // The validation message for this field comes from the Errors key "EstimatedOldHours".
            bindingSet
                .Bind(view.FindViewById<InputLineItem_EditText>(Resource.Id.fragment_tracker_odometer_creation_estimated_hours))
                .For(layout => layout.Error)
                .To(vm => vm.Errors["EstimatedOldHours"]);
        }

        /// <summary>
        /// Binds the can't-read hours button. Its Selected state tracks CannotReadHours, which also
        /// drives the enabled state of the hours odometer field.
        /// </summary>
        private void BindHoursCannotReadField(MvxFluentBindingDescriptionSet<TrackerOdometerCreationFragment, OdometerCreationViewModel> bindingSet, View view)
        {
            bindingSet
                .Bind(view.FindViewById<Button>(Resource.Id.fragment_tracker_odometer_creation_cant_read_hours_btn))
                .For(control => control.BindText())
                .To(vm => vm.CannotReadHoursLabel);

            bindingSet
                .Bind(view.FindViewById<Button>(Resource.Id.fragment_tracker_odometer_creation_cant_read_hours_btn))
                .For(control => control.BindClick())
                .To(vm => vm.CannotReadHoursCommand);

            bindingSet
                .Bind(view.FindViewById<Button>(Resource.Id.fragment_tracker_odometer_creation_cant_read_hours_btn))
                .For(c => c.Selected)
                .To(vm => vm.CannotReadHours);
        }

        /// <summary>
        /// The toolbar back icon calls this, and it is public to satisfy IHandleBackNavigation. The
        /// keyboard is hidden before navigating back, and GoBackCommand is awaited inside an async
        /// void method.
        /// </summary>
        public async void HandleOnBackPressed()
        {
            HideKeyboard();
            await ViewModel.GoBackCommand.ExecuteAsync();
        }

        private void HideKeyboard()
        {
            // This needs the fragment to be attached and to have a created view, because both
            // Activity and View are dereferenced.
            var inputMethodManager = (Android.Views.InputMethods.InputMethodManager) Activity.GetSystemService(Context.InputMethodService);
            // The flags value 0 requests a plain hide, with no special hide options.
            inputMethodManager.HideSoftInputFromWindow(View.WindowToken, 0);
        }
    }
}
