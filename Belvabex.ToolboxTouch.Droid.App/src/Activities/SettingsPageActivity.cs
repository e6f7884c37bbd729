/*
 * Runs the settings screen. It builds four tabs, binds the QR-code and probe controls to
 * SettingsPageViewModel, and manages a Bluetooth dongle through the TireMatricsBluetoothManager
 * singleton. On the view model's onLoaded, it fills the title and version, then either starts a
 * scan or copies the connected device name into the view model. Tapping the dongle field checks
 * permissions and Bluetooth, scans, and passes any devices found to GoSearchCommand. The view
 * model raising TireMatricsDeviceSelected then triggers a connection. Manager connect and
 * disconnect events are subscribed in OnResume and removed in OnStop. A theme change restarts the
 * activity.
 */
using System;
using System.Linq;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Droid.App.Services;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Color.Platforms.Android;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    [Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsPageActivity : MvxActivity<SettingsPageViewModel>
    {
        /// <summary>
        /// Request code sent with the system prompt that asks the user to turn Bluetooth on.
        /// </summary>
        const int REQUEST_ENABLE_BT = 2000;
        /// <summary>
        /// Request code sent with the location permission request.
        /// </summary>
        public const int PERMISSION_REQUEST_LOCATION = 3000;
        ToggleButton btnTireMaticsDongleConnect;
        EditText txtTireMaticsDongle;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
            {
                SetTheme(Resource.Style.Light);
            }
            else
            {
                SetTheme(Resource.Style.Dark);
            }
            SetContentView(Resource.Layout.Settings_page);

            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            TextView toolbar_title = FindViewById<TextView>(Resource.Id.toolbar_title);
            this.SetSupportActionBar(toolbar);
            toolbar.SetNavigationIcon(Resource.Drawable.icon_menu_back_24);

            // This field is looked up by the id txtAssetOwner. Tapping it starts a device scan
            // rather than text entry.
            txtTireMaticsDongle = FindViewById<EditText>(Resource.Id.txtAssetOwner);
            txtTireMaticsDongle.Click += TxtTireMaticsDongle_Click;

            // This toggle, found by the id toggleButtonLogLocation, connects or disconnects the
            // dongle.
            btnTireMaticsDongleConnect = FindViewById<ToggleButton>(Resource.Id.toggleButtonLogLocation);
            btnTireMaticsDongleConnect.Click += BtnTireMaticsDongleConnect_Click;

            // On each onLoaded, the title and version are shown. If no device is connected, the
            // state is marked disconnected and a scan starts; the scan task is not awaited, so the
            // handler returns while it runs. Otherwise the connected device's name is stored,
            // which is null when GetConnectedDevice returns null.
            ViewModel.onLoaded += delegate
            {
                toolbar_title.Text = ViewModel.Title;
                var version = FindViewById<TextView>(Resource.Id.appVersionLabel);
                var versionNumber = ViewModel.VersionNumber;
                version.Text = versionNumber;

                if (!TireMatricsBluetoothManager.Instance.IsAnyDeviceConnected())
                {
                    ViewModel.BluetoothLEConnected = false;
                    TireMatricsBluetoothManager.Instance.ScanDevicesAsync();
                }
                else
                {
                    ViewModel.SelectedBluetoothDongle = TireMatricsBluetoothManager.Instance.GetConnectedDevice()?.Name;
                    ViewModel.BluetoothLEConnected = true;
                }
            };

            ViewModel.onThemeChanged += ViewModel_onThemeChanged;
            ViewModel.TireMatricsDeviceSelected += ViewModel_TireMatricsDeviceSelected;

            //Tab host in Settings
            TabHost tabHost = (TabHost)this.FindViewById(Resource.Id.tabhost);
            // A TabHost found by id needs Setup before tabs can be added.
            tabHost.Setup();
            TabHost.TabSpec tabSpec = tabHost.NewTabSpec("General");
            tabSpec.SetContent(Resource.Id.tab1);
            // The tab label is the view model's indexer value for the key, shown inside the
            // inflated Tabs layout.
            tabSpec.SetIndicator(CreateTabView(ViewModel["FleetProfileGeneral"]));
            tabHost.AddTab(tabSpec);
            
            tabSpec = tabHost.NewTabSpec("Probe");
            tabSpec.SetContent(Resource.Id.tab2);
            tabSpec.SetIndicator(CreateTabView(ViewModel["Probe"]));
            tabHost.AddTab(tabSpec);

            // Tabs appear in AddTab order, not id order. IntelliTire uses tab4 and is third; About
            // uses tab3 and is last.
            tabSpec = tabHost.NewTabSpec("IntelliTire");
            tabSpec.SetContent(Resource.Id.tab4);
            tabSpec.SetIndicator(CreateTabView(ViewModel["IntelliTire"]));
            tabHost.AddTab(tabSpec);

            tabSpec = tabHost.NewTabSpec("About");
            tabSpec.SetContent(Resource.Id.tab3);
            tabSpec.SetIndicator(CreateTabView(ViewModel["AboutFlyout"]));
            tabHost.AddTab(tabSpec);

            // Permission and Bluetooth checks also run once when the screen opens, before any tap.
            CheckBluetoothAccess();

            TextView privacyPolicyButton = FindViewById<TextView>(Resource.Id.privacyPolicyButton);
            TextView tosButton = FindViewById<TextView>(Resource.Id.tosButton);

            // Assigning PaintFlags replaces the view's existing flags with underline plus fake
            // bold.
            privacyPolicyButton.PaintFlags = PaintFlags.UnderlineText | PaintFlags.FakeBoldText;
            tosButton.PaintFlags = PaintFlags.UnderlineText | PaintFlags.FakeBoldText;


            CreateBindings();

        }

        private void CreateBindings()
        {
            // None of these bindings take effect until set.Apply runs at the end.
            var set = this.CreateBindingSet<SettingsPageActivity, SettingsPageViewModel>();

            var navigateToProbePageButton = FindViewById<Button>(Resource.Id.buttonNavigateToProbeInformationPage);
            set.Bind(FindViewById<TextView>(Resource.Id.tireMaticsDongleClick)).For(c => c.Text).To(vm => vm["AssetTracking"]);

            set.Bind(FindViewById<TextView>(Resource.Id.useQRCode)).For(c => c.Text).To(vm => vm["UseQRCode"]);
            set.Bind(FindViewById<Switch>(Resource.Id.switchQRCode)).For(c => c.Checked).To(vm => vm.UseQRCode);
            // The converter turns the UseQRCode boolean into a yes/no label, with the view model
            // passed as its parameter.
            set.Bind(FindViewById<TextView>(Resource.Id.textViewSwitchQRCode)).For(c => c.Text).To(vm => vm.UseQRCode).WithConversion<BooleanToYesNoStringValueConverter>(ViewModel);
            set.Bind(navigateToProbePageButton).For(c => c.Text).To(vm => vm.ProbeInformationText);
            // With the MvvmCross Visibility converter, true shows the button and false sets it to
            // Gone.
            set.Bind(navigateToProbePageButton).For(c => c.Visibility).To(vm => vm.BluetoothConnected).WithConversion("Visibility", null);
            set.Bind(navigateToProbePageButton).For(c => c.BindClick()).To(vm => vm.NavigateToProbeInformationPageCommand);

            set.Apply();
        }

        /// <summary>
        /// The loading indicator stays on while connecting. A blank or null dongle name skips the
        /// connection but still switches loading off.
        /// </summary>
        private async void ViewModel_TireMatricsDeviceSelected(object sender, EventArgs e)
        {
            ViewModel.IsLoading = true;
            if (!String.IsNullOrWhiteSpace(ViewModel.SelectedBluetoothDongle))
            {
                await TireMatricsBluetoothManager.Instance.ConnectToDeviceAsync(ViewModel.SelectedBluetoothDongle);
            }
            ViewModel.IsLoading = false;
        }

        /// <summary>
        /// Runs the permission and Bluetooth checks first, but their prompts answer asynchronously,
        /// so the scan starts without waiting for them. GoSearchCommand runs only when the scan
        /// produced at least one device.
        /// </summary>
        private async void TxtTireMaticsDongle_Click(object sender, EventArgs e)
        {
            CheckBluetoothAccess();
            ViewModel.IsLoading = true;
            await TireMatricsBluetoothManager.Instance.ScanDevicesAsync();
            ViewModel.IsLoading = false;

            if (TireMatricsBluetoothManager.Instance.GetDeviceList().Any())
            {
                ViewModel.GoSearchCommand(TireMatricsBluetoothManager.Instance.GetDeviceList());
            }
        }

        /// <summary>
        /// BluetoothLEConnected is refreshed from the manager first. A connection is attempted only
        /// when a name is selected and nothing is connected. Every other case disconnects: for
        /// example, a null SelectedBluetoothDongle takes the disconnect branch even if nothing is
        /// connected.
        /// </summary>
        private async void BtnTireMaticsDongleConnect_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.BluetoothLEConnected = TireMatricsBluetoothManager.Instance.IsAnyDeviceConnected();

                if (!String.IsNullOrWhiteSpace(ViewModel.SelectedBluetoothDongle) && !TireMatricsBluetoothManager.Instance.IsAnyDeviceConnected())
                {
                    await TireMatricsBluetoothManager.Instance.ConnectToDeviceAsync(ViewModel.SelectedBluetoothDongle);
                }
                else
                {
                    await TireMatricsBluetoothManager.Instance.DisconnectToDeviceAsync();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The hardware back key does nothing here. Leaving goes through the toolbar item handled
        /// in OnOptionsItemSelected.
        /// </summary>
        public override void OnBackPressed()
        {
            //no binding back press
        }


        /// <summary>
        /// Every touch clears focus from the focused view and hides the soft keyboard, then
        /// dispatches the event as usual, so touches still reach their targets.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            var v = CurrentFocus;
            if (v != null)
            {
                v.ClearFocus();
                var imm = (InputMethodManager)v.Context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(v.WindowToken, 0);
            }

            return base.DispatchTouchEvent(ev);
        }

        void ViewModel_onThemeChanged(object sender, EventArgs e)
        {
            refresh();
        }

        /// <summary>
        /// Restarts the activity by finishing it and relaunching its own Intent. Zero transitions
        /// and NoAnimation make the swap look instant, and the new instance re-reads
        /// ApplicationHelper.SelectedTheme in OnCreate.
        /// </summary>
        public void refresh()
        {
            var intent = this.Intent;
            this.OverridePendingTransition(0, 0);
            intent.AddFlags(ActivityFlags.NoAnimation);
            this.Finish();
            this.OverridePendingTransition(0, 0);
            this.StartActivity(intent);
        }

        private View CreateTabView(string tag)
        {
            View tabLayout = this.LayoutInflater.Inflate(Resource.Layout.Tabs, null);
            TextView tabTextView = (TextView)tabLayout.FindViewById(Resource.Id.tabsText);
            tabTextView.Text = tag;
            return tabLayout;
        }

        /// <summary>
        /// Both prompts are asynchronous, so this method returns before the user answers. Devices
        /// without a Bluetooth adapter skip the enable prompt.
        /// </summary>
        private void CheckBluetoothAccess()
        {
            if (!IsPermissionLocationGranted())
            {
                RequestPermissionLocation();
            }

            // Ensure Bluetooth is enabled
            if (BluetoothAdapter.DefaultAdapter != null)
            {
                if (!BluetoothAdapter.DefaultAdapter.IsEnabled)
                {
                    var enableBtIntent = new Intent(BluetoothAdapter.ActionRequestEnable);
                    StartActivityForResult(enableBtIntent, REQUEST_ENABLE_BT);
                }
            }
        }

        private void RequestPermissionLocation()
        {
            // Both location permissions are requested together when either one is missing.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) != Permission.Granted
                || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) != Permission.Granted)
            {
                RequestPermissions(new string[]
                {
                    Android.Manifest.Permission.AccessCoarseLocation,
                    Android.Manifest.Permission.AccessFineLocation,
                }, PERMISSION_REQUEST_LOCATION);
            }
        }

        private bool IsPermissionLocationGranted()
        {
            return ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) == Permission.Granted
                && ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) == Permission.Granted;
        }

        /// <summary>
        /// Any options item, including the toolbar home arrow, hides the keyboard and runs
        /// GoBackCommand before the base handling.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            ShowHideKeyBoard(false);
            ViewModel.GoBackCommand.Execute();

            return base.OnOptionsItemSelected(item);
        }

        private void ShowHideKeyBoard(bool flag)
        {
            if (!flag)
            {
                // Only false changes anything; passing true leaves the input mode untouched.
                Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Turns loading on after a language change. This method never switches it back off.
            if (ViewModel.IsLanguageChanged)
            {
                ViewModel.IsLoading = true;
            }
            // Removing before adding keeps a repeated OnResume from registering the handlers
            // twice. Removing a handler that is not attached has no effect.
            TireMatricsBluetoothManager.Instance.DeviceConnected -= TireMatrics_DeviceConnect;
            TireMatricsBluetoothManager.Instance.DeviceDisconnected -= TireMatrics_DeviceDisconnected;

            TireMatricsBluetoothManager.Instance.DeviceConnected += TireMatrics_DeviceConnect;
            TireMatricsBluetoothManager.Instance.DeviceDisconnected += TireMatrics_DeviceDisconnected;
        }

        /// <summary>
        /// A disconnect clears the selection and starts a new scan, so devices are listed again.
        /// </summary>
        private async void TireMatrics_DeviceDisconnected(object sender, string e)
        {
            ViewModel.SelectedBluetoothDongle = null;
            ViewModel.BluetoothLEConnected = false;
            await TireMatricsBluetoothManager.Instance.ScanDevicesAsync();
        }

        private void TireMatrics_DeviceConnect(object sender, string e)
        {
            // The event argument is stored as the selected dongle name.
            ViewModel.SelectedBluetoothDongle = e;
            ViewModel.BluetoothLEConnected = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Unsubscribing here means connection changes while the screen is stopped are missed.
            // OnResume re-attaches the handlers but does not re-read the current state.
            TireMatricsBluetoothManager.Instance.DeviceConnected -= TireMatrics_DeviceConnect;
            TireMatricsBluetoothManager.Instance.DeviceDisconnected -= TireMatrics_DeviceDisconnected;
        }
    }
}
