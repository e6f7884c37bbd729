/*
 * Drives a tire inspection page for a tracker: it binds toolbar menu items and page sections to a
 * TrackerInspectionViewModel and keeps the two RTD input fields in step with probe mode.
 * OnViewCreated installs the toolbar, applies the page bindings, then wires a view model
 * subscription and focus listeners for the RTD fields. User focus changes on those fields end
 * probe mode and record which field is focused. While probe mode is on, changes to the focus flags
 * move focus programmatically, and a shared guard flag keeps those moves from being read as user
 * input. OnDestroyView disposes the subscription and detaches the vehicle layout click handler.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using Belvabex.Common.App;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.WeakSubscription;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    [MvxFragmentPresentation(
        fragmentContentId: Resource.Id.contentFrame,
        addToBackStack: true)]
    public partial class TrackerInspectionFragment : BaseFragment<TrackerInspectionViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Set in ConfigureTranslogikFields, then disposed and cleared in OnDestroyView so a
        /// recreated view subscribes afresh.
        /// </summary>
        private MvxNotifyPropertyChangedEventSubscription translogikSubscription;

        private VehicleLayoutGridView vehicleLayout;

        /// <summary>
        /// True only while FocusSelectedField moves focus, so OnFocusChangeHandler can tell those
        /// focus events apart from the user's.
        /// </summary>
        private bool isFocusingSelectedField;

        protected override int FragmentId => Resource.Layout.tracker_inspection_page;

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Resource.Menu.menu_tracker_inspection_toolbar, menu);

            // FindItem only finds these items after the Inflate call above has added them to the
            // menu.
            IMenuItem bluetoothMenuItem = menu.FindItem(Resource.Id.action_bluetooth);
            IMenuItem saveMenuItem = menu.FindItem(Resource.Id.action_save);

            var set = this.CreateBindingSet<TrackerInspectionFragment, TrackerInspectionViewModel>();
            // The bluetooth icon tint follows the connection state through a dictionary
            // conversion.
            set.Bind(bluetoothMenuItem.Icon)
                .For(x => x.ColorFilter)
                .To(vm => vm.BluetoothConnectionViewModel.IsConnected)
                .WithDictionaryConversion(AndroidDictionaryConversionHelper.ColorFilter_BluetoothConnectionStatus);

            // The save item and its icon alpha share IsNavigationAllowed, so the icon fades while
            // saving is disabled.
            set.Bind(saveMenuItem)
                .For(x => x.IsEnabled)
                .To(vm => vm.IsNavigationAllowed);

            set.Bind(saveMenuItem.Icon)
                .For(x => x.Alpha)
                .To(vm => vm.IsNavigationAllowed)
                .WithConversion<Converters.BoolToAlphaConverter>();

            // These menu bindings use their own set, applied here, apart from the set built in
            // SetupBindings.
            set.Apply();
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Asking the parent to build the menu is what makes OnCreateOptionsMenu run for this
            // fragment.
            this
                .RequestMenuCreationFromParent()
                .TrySetAppCompatToolBar(view)
                .TrySetSupportActionBarHomeBackArrow();

            SetupBindings(view);
            // Runs after the bindings and relies on this.View, which is set once the view has been
            // created.
            ConfigureTranslogikFields();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Setting the field to null makes a second OnDestroyView call harmless.
            translogikSubscription?.Dispose();
            translogikSubscription = null;

            // vehicleLayout may still be null, so the handler is only removed when the field was
            // set.
            if (vehicleLayout != null)
                vehicleLayout.Click -= ShowLargeVehicleLayoutDialog;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_save)
            {
                ViewModel.SaveCommand.Execute();
            }
            else if (item.ItemId == Resource.Id.action_bluetooth)
            {
                ViewModel.BluetoothConnectionViewModel.ShowBluetoothDevicesForConnectionCommand.Execute();
            }
            // Both handled items still fall through to the base call, and its result is returned.
            return base.OnOptionsItemSelected(item);
        }

        private void SetupBindings(View view)
        {
            // The Bind helpers only add descriptions to this shared set; nothing takes effect
            // until Apply at the end.
            var set = this.CreateBindingSet<TrackerInspectionFragment, TrackerInspectionViewModel>();

            BindToolbar(view, set);

            BindTireId(view, set);

            BindPhoto(view, set);

            BindLayoutGraphic(view, set);

            BindDemountButton(view, set);

            BindTireStatus(view, set);

            BindSensor(view, set);

            BindRtd1(view, set);

            BindRtd2(view, set);

            BindRtdMismatch(view, set);

            BindPressure(view, set);

            BindInaccessibleValve(view, set);

            BindPressureMismatch(view, set);

            BindValveCapControls(view, set);

            BindTireTemperatureControls(view, set);

            BindCondition(view, set);

            BindNotes(view, set);

            BindTireNavigation(view, set);

            BindAxleStandardInfo(view, set);

            set.Apply();
        }

        private void BindAxleStandardInfo(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            // One InspectionStandards view receives four bindings: a label and a value each for
            // pull point and pressure.
            var axleStandardInfoTextView = view.FindViewById<InspectionStandards>(Resource.Id.standardinfo_layout);

            bindingSet.Bind(axleStandardInfoTextView)
                .For(x => x.PullPointLabel)
                .To(vm => vm.PullPointLabel);

            bindingSet.Bind(axleStandardInfoTextView)
                .For(x => x.PullPointValue)
                .To(vm => vm.PullPointValue);

            bindingSet.Bind(axleStandardInfoTextView)
                .For(x => x.PressureLabel)
                .To(vm => vm.PressureTypeLabel);

            bindingSet.Bind(axleStandardInfoTextView)
                .For(x => x.PressureValue)
                .To(vm => vm.PressureTypeValue);
        }

        private void BindToolbar(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            var toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            // The toolbar navigation arrow takes the same path as HandleOnBackPressed.
            toolbar.NavigationClick += (s, e) => HandleOnBackPressed();

            var title = view.FindViewById<TextView>(Resource.Id.toolbar_title);
            bindingSet.Bind(title).For(c => c.Text).To(vm => vm.Title);
        }

        private void ConfigureTranslogikFields()
        {
            this.translogikSubscription = ViewModel.WeakSubscribe((sender, e) =>
            {
                // Once probe mode is off, every change is ignored, including the change that
                // turned it off.
                if (!ViewModel.IsUsingProbe)
                {
                    return;
                }

                switch (e.PropertyName)
                {
                    case nameof(TrackerInspectionViewModel.IsUsingProbe):
                        // When probe mode turns on, the keyboard is hidden.
                        HideKeyboard();
                        break;
                    case nameof(TrackerInspectionViewModel.IsFocusedRTD1):
                    case nameof(TrackerInspectionViewModel.IsFocusedRTD2):
                        // During probe mode, a change to either focus flag moves the input focus
                        // to the field that is now flagged.
                        FocusSelectedField();
                        break;
                }
            });
            var rtd1 = this.View.FindViewById<InputLineItem_EditText>(Resource.Id.tracker_rtd_1);
            var rtd2 = this.View.FindViewById<InputLineItem_EditText>(Resource.Id.tracker_rtd_2);
            // Each listener passes its own field, so the handler can identify that field by its
            // Id.
            rtd1.ValueFocusChange += (s, e) => OnFocusChangeHandler(rtd1, e);
            rtd2.ValueFocusChange += (s, e) => OnFocusChangeHandler(rtd2, e);
        }

        private void OnFocusChangeHandler(InputLineItem_EditText sender, View.FocusChangeEventArgs e)
        {
            // Focus moved by FocusSelectedField is not manual input and is ignored here.
            if (isFocusingSelectedField)
            {
                return;
            }

            // Any other focus change, gained or lost, counts as manual input and ends probe mode
            // before the focus flags are updated.
            ViewModel.IsUsingProbe = false;
            // Losing focus only ends probe mode and leaves the focus flags as they were.
            if (!e.HasFocus)
            {
                return;
            }

            // Exactly one flag becomes true. For example, if rtd2 gains focus, IsFocusedRTD1
            // becomes false and IsFocusedRTD2 becomes true. Since probe mode was just turned off,
            // the subscription ignores any change events these assignments raise.
            ViewModel.IsFocusedRTD1 = sender.Id == Resource.Id.tracker_rtd_1;
            ViewModel.IsFocusedRTD2 = sender.Id == Resource.Id.tracker_rtd_2;
        }

        private void FocusSelectedField()
        {
            var rtd1 = this.View.FindViewById<InputLineItem_EditText>(Resource.Id.tracker_rtd_1);
            var rtd2 = this.View.FindViewById<InputLineItem_EditText>(Resource.Id.tracker_rtd_2);
            // Clearing both fields first lets the flagged field gain focus again even if it
            // already held focus. The guard makes OnFocusChangeHandler ignore the focus events
            // this causes.
            isFocusingSelectedField = true;
            rtd1.ClearFocus();
            rtd2.ClearFocus();

            // RTD1 takes precedence if both flags are true. If neither flag is true, both fields
            // are left unfocused.
            if (ViewModel.IsFocusedRTD1)
            {
                rtd1.RequestFocus();
            }
            else if (ViewModel.IsFocusedRTD2)
            {
                rtd2.RequestFocus();
            }
            // Resetting the guard makes later focus changes count as user input again.
            isFocusingSelectedField = false;
        }
    }
}
