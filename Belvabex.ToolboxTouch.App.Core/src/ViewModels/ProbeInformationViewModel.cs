/*
 * Shows details of the connected TransLogik probe next to the current user's unit settings. The
 * probe snapshot is taken from the Bluetooth service at construction and replaced whenever
 * DeviceInfoUpdated fires while the view is visible. Each time the view appears, it asks the probe
 * for its info if any field is missing or still a placeholder. The user is read from the account
 * service in Initialize, so the user unit properties depend on that having run.
 */
using System;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Belvabex.Common.App.Core.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class ProbeInformationViewModel : BaseViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly IBluetoothService _bluetoothService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IAccountService _accountService;
        private readonly string defaultDeviceNumber;
        private TransLogikProbe connectedProbe;
        private User user;

        public ProbeInformationViewModel(
            IResourceLoader resourceLoader,
            IBluetoothService bluetoothService,
            IMvxNavigationService navigationService,
            IAccountService accountService)
        {
            this._resourceLoader = resourceLoader;
            this._bluetoothService = bluetoothService;
            this._navigationService = navigationService;
            this._accountService = accountService;
            // Placeholder device number, including its trailing space, used to recognise a probe
            // whose real number has not arrived yet.
            this.defaultDeviceNumber = "TransLogik ";
            this.connectedProbe = this._bluetoothService.ConnectedDevice;
            this.GoBackCommand = new MvxAsyncCommand(this.GoBack);
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            this.user = this._accountService.CurrentUser;
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            // The handler is added on each appearance and removed in ViewDisappearing, so it is
            // attached once per visible period and updates stop while the view is hidden.
            _bluetoothService.DeviceInfoUpdated += HandleBluetoothProbeInfoUpdate;

            // Subscribing first means any DeviceInfoUpdated raised once the request goes out is
            // already handled.
            await this.SendProbeInfoCommandsIfRequired();
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            _bluetoothService.DeviceInfoUpdated -= HandleBluetoothProbeInfoUpdate;
        }

        public string PageTitle => _resourceLoader?.GetString("ProbeInformation");
        public string DeviceNumberLabelText => _resourceLoader?.GetString("DeviceNumber");
        public string ModelTypeLabelText => _resourceLoader?.GetString("ModelType");
        public string SoftwareVersionLabelText => _resourceLoader?.GetString("SoftwareVersion");
        public string ProbeConversionInfoLabelText => _resourceLoader?.GetString("ProbeConversionInfo");
        public string ProbeUnitLabelText => _resourceLoader?.GetString("ProbeUnit");
        public string ConvertedToLabelText => _resourceLoader?.GetString("ConvertedTo");

        public string DeviceNumber => connectedProbe?.DeviceNumber;
        public string ModelType => connectedProbe?.ModelType;
        public string SoftwareVersion => connectedProbe?.SoftwareVersion;
        public PressureUnit? ProbePressureUnit => connectedProbe?.PressureUnit;
        public TreadDepthUnit? ProbeTreadDepthUnit => connectedProbe?.TreadDepthUnit;
        /// <summary>
        /// Like the tread-depth cast, this is nullable, but a null user still throws here;
        /// user is only set in Initialize.
        /// </summary>
        public PressureUnit? UserPressureUnit => (PressureUnit?)user.PressureUnit;
        public TreadDepthUnit? UserTreadDepthUnit => (TreadDepthUnit?)user.UOMTreadDepth;

        private async Task GoBack()
        {
            await this._navigationService.Close(this);
        }

        private async Task SendProbeInfoCommandsIfRequired()
        {
            // A request is needed when either unit is unknown, the version is the "--"
            // placeholder, or the number equals defaultDeviceNumber. With no probe at all, the
            // first comparison is null == null, so the request is still sent if a device is
            // connected.
            if (this.connectedProbe?.PressureUnit == null ||
                this.connectedProbe?.TreadDepthUnit == null ||
                this.connectedProbe?.SoftwareVersion == "--" ||
                this.connectedProbe?.DeviceNumber == defaultDeviceNumber)
            {
                if (this._bluetoothService.IsDeviceConnected)
                {
                    await this._bluetoothService.SendProbeInfoCommandsAsync();
                }
            }
        }

        private void HandleBluetoothProbeInfoUpdate(object sender, TransLogikProbe connectedDevice)
        {
            // Replaces the whole snapshot and notifies the five probe-backed properties. The user
            // unit properties are not raised because they do not read the probe.
            this.connectedProbe = connectedDevice;

            this.RaisePropertyChanged(nameof(this.DeviceNumber));
            this.RaisePropertyChanged(nameof(this.ModelType));
            this.RaisePropertyChanged(nameof(this.SoftwareVersion));
            this.RaisePropertyChanged(nameof(this.ProbeTreadDepthUnit));
            this.RaisePropertyChanged(nameof(this.ProbePressureUnit));
        }
    }
}
