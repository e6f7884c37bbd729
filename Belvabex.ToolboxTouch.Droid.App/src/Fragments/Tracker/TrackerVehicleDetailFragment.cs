/*
 * Shows the detail screen for one tracked vehicle: critical and warning condition counts, a toggle
 * between a sensor list and a mounting-position section, an expandable information list, and a
 * vehicle layout grid. OnViewCreated sets up the toolbar, subscribes to the view model's onLoaded
 * and PropertyChanged events, gathers every binding into one set that is applied at the end, and
 * then hides the keyboard. OnDestroyView removes both subscriptions. When the view model reports
 * it has loaded, all list groups are expanded and the layout grid is added. A change to
 * TrackedTireInspectionModels rebuilds the mounting-position views by hand. The toolbar arrow, the
 * Home item and back navigation all go through HandleOnBackPressed.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using System.ComponentModel;
using Xamarin.Essentials;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    /// <summary>
    /// The fragment is placed in the main navigation tab host and added to the back stack, so back
    /// navigation returns to the screen shown before it.
    /// </summary>
    [MvxFragmentPresentation(
       fragmentContentId: Resource.Id.identifier_main_navigation_tabhost,
       addToBackStack: true,
       popBackStackImmediateFlag: MvvmCross.Platforms.Android.Presenters.Attributes.MvxPopBackStack.Inclusive)]
    public class TrackerVehicleDetailFragment : BaseFragment<TrackerVehicleDetailViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Kept as fields because ExpandAllTabs needs them after loading. They stay null until
        /// BindVehicleInformation runs.
        /// </summary>
        private MvxExpandableListView ExpandableListView;
        private MvxExpandableListAdapter ExpandableListAdapter;

        protected override int FragmentId => Resource.Layout.TrackerVehicleDetailFragment;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Sets up the options menu, the toolbar taken from this view, and its back arrow
            // before any bindings are created.
            this.RequestMenuCreationFromParent()
                .TrySetAppCompatToolBar(view)
                .TrySetSupportActionBarHomeBackArrow();

            // Every handler added here is removed in OnDestroyView. Without that, a recreated view
            // would add a second handler, and the old handlers would still use a destroyed View.
            ViewModel.onLoaded += OnViewModelLoaded;

            SetupBindings(view);

            ViewModel.PropertyChanged += OnPropertyChanged;

            // Hides any soft keyboard left open by the previous screen, using this view's window
            // token.
            DismissKeyboard(view.WindowToken);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            ViewModel.onLoaded -= OnViewModelLoaded;
            ViewModel.PropertyChanged -= OnPropertyChanged;
            Activity.HideKeyboard();
        }

        /// <summary>
        /// async void: the inspect title is set at once. The sensor-mapping item's visibility is
        /// set only after InitializeTask finishes, because SelectedVehicle is read at that point.
        /// Until then the item keeps the visibility it was inflated with.
        /// </summary>
        public override async void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Resource.Menu.tracker_vehicle_detail_menu, menu);

            var inspectButton = menu.FindItem(Resource.Id.menu_inspect_vehicle_button);
            inspectButton.SetTitle(DimensionHelper.GetMenuItemTitle(ViewModel.InspectButtonText, true));

            await ViewModel.InitializeTask.TaskCompleted;

            var menuItem = menu.FindItem(Resource.Id.menu_go_to_sensor_mapping);
            menuItem.SetVisible(ViewModel.SelectedVehicle.IsTirematicsEquipped);
        }

        /// <summary>
        /// Commands are started without being awaited. Every case falls through to the base call,
        /// and its result is returned.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_inspect_vehicle_button:
                    ViewModel.InspectVehicleCommand.ExecuteAsync();
                    break;
                case Android.Resource.Id.Home:
                    HandleOnBackPressed();
                    break;
                case Resource.Id.menu_go_to_sensor_mapping:
                    ViewModel.GoToTMSensorMappingCommand.ExecuteAsync();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        private void SetupBindings(View view)
        {
            // All Bind* helpers add to this one set, and nothing takes effect until Apply is
            // called at the end of this method.
            var bindingSet = this.CreateBindingSet<TrackerVehicleDetailFragment, TrackerVehicleDetailViewModel>();

            // The navigation click is wired directly rather than through a binding, so it works
            // even before Apply.
            view.FindViewById<Toolbar>(Resource.Id.toolbar).NavigationClick += (s, e) => HandleOnBackPressed();

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.tracker_vehicle_detail_fragment_vehicle_number_textview)).For(c => c.Text).To(vm => vm.SelectedVehicleNumberText);

            BindVehicleConditions(view, bindingSet);
            BindListSelector(view, bindingSet);
            BindSensors(view, bindingSet);
            BindMountingPositionSection(view, bindingSet);
            BindVehicleInformation(view, bindingSet);

            bindingSet.Apply();
        }

        private void BindVehicleConditions(View view, MvxFluentBindingDescriptionSet<TrackerVehicleDetailFragment, TrackerVehicleDetailViewModel> bindingSet)
        {
            /*Converters*/
            var criticalConditionsColorDictionary = DictionaryConversionHelper.ForBool(Android.Graphics.Color.ParseColor(ToolboxColors.Critical), Android.Graphics.Color.ParseColor(ToolboxColors.Inactive));
            // Each dictionary maps a bool to a color: true gives the critical or warning color,
            // false gives the inactive color. The label and its count share one dictionary, so
            // when HasCriticalConditions is false, both turn the inactive color together.
            var warningConditionsColorDictionary = DictionaryConversionHelper.ForBool(Android.Graphics.Color.ParseColor(ToolboxColors.Warning), Android.Graphics.Color.ParseColor(ToolboxColors.Inactive));

            /*vehicle detail*/
            var criticalConditionsTextView = view.FindViewById<TextView>(Resource.Id.vehicle_conditions_critical);
            bindingSet.Bind(criticalConditionsTextView).For(c => c.Text).To(vm => vm.CriticalLabel);
            bindingSet.Bind(criticalConditionsTextView).For(c => c.BindTextColor()).To(vm => vm.HasCriticalConditions).WithDictionaryConversion(criticalConditionsColorDictionary);

            var criticalCount = view.FindViewById<TextView>(Resource.Id.vehicle_conditions_critical_count);
            bindingSet.Bind(criticalCount).For(c => c.Text).To(vm => vm.CriticalCount);
            bindingSet.Bind(criticalCount).For(c => c.BindTextColor()).To(vm => vm.HasCriticalConditions).WithDictionaryConversion(criticalConditionsColorDictionary);

            var warningConditionsTextView = view.FindViewById<TextView>(Resource.Id.vehicle_conditions_warning);
            bindingSet.Bind(warningConditionsTextView).For(c => c.Text).To(vm => vm.WarningLabel);
            bindingSet.Bind(warningConditionsTextView).For(c => c.BindTextColor()).To(vm => vm.HasWarningConditions).WithDictionaryConversion(warningConditionsColorDictionary);

            var warningCount = view.FindViewById<TextView>(Resource.Id.vehicle_conditions_warning_count);
            bindingSet.Bind(warningCount).For(c => c.Text).To(vm => vm.WarningCount);
            bindingSet.Bind(warningCount).For(c => c.BindTextColor()).To(vm => vm.HasWarningConditions).WithDictionaryConversion(warningConditionsColorDictionary);
        }

        private void BindListSelector(View view, MvxFluentBindingDescriptionSet<TrackerVehicleDetailFragment, TrackerVehicleDetailViewModel> bindingSet)
        {
            //Show hide layout
            var container = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.vehicle_additional_information_container_container);
            // The whole toggle area is hidden unless HasSensorData is true.
            bindingSet.Bind(container).For(c => c.BindVisible()).To(vm => vm.HasSensorData);

            var sensorsButton = view.FindViewById<ToggleButton>(Resource.Id.vehicle_detail_fragment_sensors_toggle_button);
            // Both buttons run the same ToggleListCommand, and the command decides which list
            // becomes visible.
            bindingSet.Bind(sensorsButton).For(c => c.BindClick()).To(vm => vm.ToggleListCommand);
            // TextOn and TextOff are bound to the same label, so the caption does not change when
            // the button is toggled.
            bindingSet.Bind(sensorsButton).For(c => c.TextOn).To(vm => vm.TiresLabel);
            bindingSet.Bind(sensorsButton).For(c => c.TextOff).To(vm => vm.TiresLabel);
            // OneWay means a tap does not write Checked back to the view model. The checked state
            // follows the visibility flag that the command changes.
            bindingSet.Bind(sensorsButton).For(c => c.Checked).To(vm => vm.IsMountingPositionsListVisible).OneWay();

            var mountingPositionButton = view.FindViewById<ToggleButton>(Resource.Id.vehicle_detail_fragment_mounting_position_toggle_button);
            bindingSet.Bind(mountingPositionButton).For(c => c.BindClick()).To(vm => vm.ToggleListCommand);
            bindingSet.Bind(mountingPositionButton).For(c => c.TextOn).To(vm => vm.SensorsLabel);
            bindingSet.Bind(mountingPositionButton).For(c => c.TextOff).To(vm => vm.SensorsLabel);
            bindingSet.Bind(mountingPositionButton).For(c => c.Checked).To(vm => vm.IsSensorsListVisible).OneWay();
        }

        private void BindSensors(View view, MvxFluentBindingDescriptionSet<TrackerVehicleDetailFragment, TrackerVehicleDetailViewModel> bindingSet)
        {
            var listView = view.FindViewById<MvxListView>(Resource.Id.vehicle_detail_fragment_sensors_list_view);
            listView.ItemTemplateId = Resource.Layout.tracker_vehicle_detail_list_item;
            // The custom adapter shares this fragment's binding context, so its rows bind against
            // the same data. The adapter is set before Apply feeds it ItemsSource.
            listView.Adapter = new TrackerVehicleDetailSensorsListViewAdapter(Context, (IMvxAndroidBindingContext)BindingContext);
            bindingSet.Bind(listView).For(c => c.ItemsSource).To(vm => vm.TirematicsSensorModels);
            bindingSet.Bind(listView).For(c => c.BindVisible()).To(vm => vm.IsSensorsListVisible);
        }

        private void BindMountingPositionSection(View view, MvxFluentBindingDescriptionSet<TrackerVehicleDetailFragment, TrackerVehicleDetailViewModel> bindingSet)
        {
            var linearLayout = view.FindViewById<LinearLayout>(Resource.Id.tracker_mounting_position_container_layout);
            // This container's children are not bound. OnPropertyChanged fills them, and this
            // binding only shows or hides the container.
            bindingSet.Bind(linearLayout).For(c => c.BindVisible()).To(vm => vm.IsMountingPositionsListVisible);

            var rotateTiresButton = view.FindViewById<Button>(Resource.Id.tracker_rotate_tires_button);
            bindingSet.Bind(rotateTiresButton).For(Source => Source.Text)
                .To(TrackerVehicleDetailViewModel => TrackerVehicleDetailViewModel.RotateTiresLabel);

            bindingSet.Bind(rotateTiresButton).For(c => c.BindClick()).To(vm => vm.RotateTiresCommand);
            // The rotate button is shown and hidden together with the mounting-position container.
            bindingSet.Bind(rotateTiresButton).For(c => c.BindVisible()).To(vm => vm.IsMountingPositionsListVisible);
        }

        private void BindVehicleInformation(View view, MvxFluentBindingDescriptionSet<TrackerVehicleDetailFragment, TrackerVehicleDetailViewModel> bindingSet)
        {
            ExpandableListView = view.FindViewById<MvxExpandableListView>(Resource.Id.vehicle_additional_information_sensor_list_view);
            ExpandableListAdapter = new TrackerVehicleDetailListViewAdapter(Context, (IMvxAndroidBindingContext)BindingContext);
            ExpandableListView.SetAdapter(ExpandableListAdapter);
            // SubViewModels become the groups that ExpandAllTabs expands once loading has
            // finished.
            bindingSet.Bind(ExpandableListView).For(c => c.ItemsSource).To(vm => vm.SubViewModels);
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The container is cleared before it is refilled, so repeated notifications never
            // duplicate views. An empty collection leaves the container empty. Each item must be a
            // TrackedTireInspectionItemViewModel, or the foreach cast throws.
            if (e.PropertyName.Equals(nameof(ViewModel.TrackedTireInspectionModels)))
            {
                var container = View.FindViewById<LinearLayout>(Resource.Id.tracker_mounting_position_container_layout);
                container.RemoveAllViews();

                foreach (TrackedTireInspectionItemViewModel trackedTireInspectionItemViewModel in ViewModel.TrackedTireInspectionModels)
                {
                    var mountingPositionView = new TrackerVehicleDetailMountingPosition(Context, trackedTireInspectionItemViewModel);
                    container.AddView(mountingPositionView);
                }
            }
        }

        private void OnViewModelLoaded(object sender, System.EventArgs args)
        {
            // Reacts only when the event comes from a TrackerVehicleDetailViewModel, and ignores
            // any other sender.
            if (sender is TrackerVehicleDetailViewModel)
            {
                ExpandAllTabs();
                BindVehicleLayout();
            }
        }

        void BindVehicleLayout()
        {
            var layout = View.FindViewById<LinearLayout>(Resource.Id.vehicle_layout_container);
            // The ChildCount check makes this run only once: a second loaded event does not add a
            // second grid.
            if (layout.ChildCount == 0)
            {
                var vehicleLayout = new PortraitVehicleLayoutGridView((Belvabex.Common.App.Core.ViewModels.VehicleLayoutUserControlViewModel)ViewModel.VehicleLayoutUserControlViewModel, Context);
                // The minimum height equals the display width in pixels. For example, a
                // 1080-pixel-wide screen gives a grid at least 1080 pixels tall, which keeps the
                // area roughly square.
                vehicleLayout.SetMinimumHeight(System.Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width));
                vehicleLayout.RenderLayout();
                layout.AddView(vehicleLayout);
            }
        }

        private void ExpandAllTabs()
        {
            // Does nothing if BindVehicleInformation has not run yet. Only the groups present when
            // this is called are expanded, so groups added later stay collapsed.
            if (ExpandableListView != null && ExpandableListAdapter != null)
            {
                for (int i = 0; i < ExpandableListAdapter.GroupCount; i++)
                {
                    if (!ExpandableListView.IsGroupExpanded(i))
                        ExpandableListView.ExpandGroup(i);
                }
            }
        }

        /// <summary>
        /// async void, because it is called from the toolbar click, the Home menu item and back
        /// handling. The keyboard is hidden before navigation starts.
        /// </summary>
        public async void HandleOnBackPressed()
        {
            Activity.HideKeyboard();
            await ViewModel.GoBackCommand.ExecuteAsync();
        }

        private void DismissKeyboard(Android.OS.IBinder windowToken)
        {
            // The input method manager comes from the top activity resolved through MvvmCross IoC,
            // not from this fragment's Activity property.
            var currentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            var inputMethodManager = (Android.Views.InputMethods.InputMethodManager)currentTopActivity.Activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(windowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
        }
    }
}
