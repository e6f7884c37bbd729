/*
 * Shows a Bluetooth device selection screen and runs Android Bluetooth discovery around the
 * activity lifecycle. OnCreate applies the theme, layout, orientation lock and toolbar, requests
 * location permission and sets up the view model bindings. OnResume registers a
 * BluetoothProbeDeviceReceiver, subscribes to its discovery status event and starts discovery.
 * OnPause undoes these steps in reverse. The receiver and scanning steps run only when the view
 * model's runtime type is exactly BluetoothSelectionViewModel. The refresh menu item shows an
 * indeterminate progress view while the receiver reports discovery.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.Droid.App.BroadcastReceivers;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using MvvmCross.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    /// <summary>
    /// Declaring screen size and orientation changes keeps the activity alive on rotation, so
    /// OnCreate does not run again and the receiver and menu item state carry over.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class BluetoothSelectionViewActivity : MvxActivity<BluetoothSelectionViewModel>
    {
        private BluetoothProbeDeviceReceiver _receiver;
        /// <summary>
        /// Records whether _receiver is registered, so register and unregister each take effect
        /// once per pairing even though OnPause and OnDestroy both try to unregister.
        /// </summary>
        private bool _isReceiveredRegistered;

        /// <summary>
        /// Stays null until the options menu is prepared, which is why every update to it uses
        /// null-conditional calls.
        /// </summary>
        private Android.Views.IMenuItem _menuItemRefresh;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetTheme();

            SetContentView(Resource.Layout.ActivityBluetoothSelection);

            SetupDeviceRotation();
            ConfigureToolbar();
            CheckLocationAccess();
            SetupBindings();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Order matters: RegisterReceivers creates the receiver that the event subscription
            // attaches to, and StartScanning only starts discovery once the flag says that
            // receiver is registered.
            RegisterReceivers();
            RegisterDeviceDiscoverStatusEvent();

            StartScanning();
        }

        protected override void OnPause()
        {
            base.OnPause();

            // The subscription is removed before the receiver is unregistered, because the next
            // resume replaces the receiver with a new instance.
            CancelScanning();
            UnregisterDeviceDiscoverStatusEvent();
            UnregisterReceivers();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Repeats the pause cleanup; when OnPause already ran, the flag and the IsDiscovering
            // check turn both calls into no-ops.
            CancelScanning();
            UnregisterReceivers();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.BlutoothSelectionViewMenu, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            _menuItemRefresh = menu.FindItem(Resource.Id.menu_device_search_refresh);

            // Covers discovery that is already running when the menu is built, since status
            // changes handled earlier found no menu item to update.
            if (BluetoothProbeDeviceReceiver.Adapter.IsDiscovering)
            {
                SetPregressBarActionViewForRefreshMenuItem();
            }

            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    break;
                // Refresh starts discovery only if the receiver is registered and the adapter is
                // not already discovering.
                case Resource.Id.menu_device_search_refresh:
                    StartScanning();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void SetupDeviceRotation()
        {
            // A phone is always locked to portrait, and so is a tablet when IsAllowLandscapeMode
            // is false; only a tablet whose view model allows landscape can rotate.
            if (!DimensionHelper.IsDeviceTablet() || !ViewModel.IsAllowLandscapeMode)
                RequestedOrientation = ScreenOrientation.Portrait;
        }

        private void UnregisterReceivers()
        {
            // Because of the exact type check, view model subclasses never touch the receiver or
            // discovery.
            if (ViewModel.GetType() == typeof(BluetoothSelectionViewModel) && _isReceiveredRegistered)
            {
                UnregisterReceiver(_receiver);
                _isReceiveredRegistered = false;
            }
        }

        private void RegisterReceivers()
        {
            if (ViewModel.GetType() == typeof(BluetoothSelectionViewModel) && !_isReceiveredRegistered)
            {
                // Each registration creates a fresh receiver, and that one instance handles the
                // device found, discovery started and discovery finished broadcasts.
                _receiver = new BluetoothProbeDeviceReceiver();

                RegisterReceiver(_receiver, new IntentFilter("android.bluetooth.device.action.FOUND"));
                RegisterReceiver(_receiver, new IntentFilter("android.bluetooth.adapter.action.DISCOVERY_STARTED"));
                RegisterReceiver(_receiver, new IntentFilter("android.bluetooth.adapter.action.DISCOVERY_FINISHED"));

                _isReceiveredRegistered = true;
            }
        }

        private void StartScanning()
        {
            // Starting requires a registered receiver so found devices and status changes reach
            // it, and it is skipped while the adapter is already discovering.
            if (ViewModel.GetType() == typeof(BluetoothSelectionViewModel) && _isReceiveredRegistered && !BluetoothProbeDeviceReceiver.Adapter.IsDiscovering)
            {
                BluetoothProbeDeviceReceiver.Adapter.StartDiscovery();
            }
        }

        private void CancelScanning()
        {
            if (ViewModel.GetType() == typeof(BluetoothSelectionViewModel) && BluetoothProbeDeviceReceiver.Adapter.IsDiscovering)
            {
                BluetoothProbeDeviceReceiver.Adapter.CancelDiscovery();
            }
        }

        private void ConfigureToolbar()
        {
            var toolbar = FindViewById<Toolbar>(Resource.Id.bluetooth_selection_toolbar);
            var title = FindViewById<Android.Widget.TextView>(Resource.Id.bluetooth_selection_toolbar_title);

            title.Text = ViewModel.Title;

            toolbar.SetNavigationIcon(Resource.Drawable.icon_close);
            SetSupportActionBar(toolbar);
        }

        private void RegisterDeviceDiscoverStatusEvent()
        {
            if (_receiver != null)
                _receiver.DeviceDiscoverStatusChanged += HandleDeviceDiscoverStatusChanged;
        }

        private void UnregisterDeviceDiscoverStatusEvent()
        {
            if (_receiver != null)
                _receiver.DeviceDiscoverStatusChanged -= HandleDeviceDiscoverStatusChanged;
        }

        /// <summary>
        /// A true status puts the progress view on the refresh item; false removes the action view
        /// so the item returns to its normal state.
        /// </summary>
        private void HandleDeviceDiscoverStatusChanged(object sender, bool status)
        {
            if (status)
            {
                SetPregressBarActionViewForRefreshMenuItem();
            }
            else
            {
                _menuItemRefresh?.SetActionView(null);
                _menuItemRefresh?.ExpandActionView();
            }
        }

        private void SetPregressBarActionViewForRefreshMenuItem()
        {
            _menuItemRefresh?.SetActionView(Resource.Layout.ActionBarIndeterminateProgress);
            _menuItemRefresh?.ExpandActionView();
        }

        private void SetTheme()
        {
            // Picks the Light or Dark style from the application-wide selection, replacing the
            // Light theme named in the Activity attribute.
            if (Domain.Helpers.ApplicationHelper.SelectedTheme == Domain.Helpers.ApplicationHelper.ApplicationTheme.Light)
                SetTheme(Resource.Style.Light);
            else
                SetTheme(Resource.Style.Dark);
        }

        private void CheckLocationAccess()
        {
            // Location permission is requested only when it is not already granted.
            if (!PermissionHelper.IsLocationPermissionGranted(this))
            {
                PermissionHelper.RequestLocationPermission(this);
            }
        }

        private void SetupBindings()
        {
            // The set ties views to view model properties, and none of its bindings take effect
            // until Apply is called.
            var set = this.CreateBindingSet<BluetoothSelectionViewActivity, BluetoothSelectionViewModel>();

            // The list is only enabled while selection is allowed.
            set.Bind(FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.bluetooth_selection_listview))
               .For(listView => listView.Enabled)
               .To(vm => vm.EnableSelectionList);

            // The scan indicator is visible while selection is not allowed.
            set.Bind(FindViewById<Android.Widget.ProgressBar>(Resource.Id.bluetooth_selection_system_scan_indicator))
               .For(progressbar => progressbar.Visibility)
               .To(vm => vm.EnableSelectionList)
               .WithConversion<Converters.BooleanInverseVisibilityConverter>(null);

            // Apply the bindings.
            set.Apply();
        }
    }
}
