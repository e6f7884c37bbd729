/*
 * Turns text messages from a Bluetooth probe into typed events and tracks whether the probe is
 * connected. After SubscribeToAllBluetoothEvents attaches handlers to IBluetoothService, each
 * incoming string is checked against a pattern. It is then raised as an RFID hex value, a button
 * press, or a pressure or tread-depth reading converted from the probe's units to the user's.
 * Probe units are refreshed on connect and on device-info updates, while user units are read once
 * in the constructor. A lost connection clears IsConnected, plays a sound and, unless the device
 * selection page is open, shows a dialog that can reopen that page.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UnitConverter;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Bluetooth
{
    /// <summary>
    /// Class to handle common Bluetooth connection implementations.
    /// </summary>
    public class BluetoothConnectionViewModel : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Message prefix received from the probe in order to determine that the read value is the Tread Depth.
        /// </summary>
        private const char TREAD_DEPTH_MESSAGE = 'T';

        /// <summary>
        /// Message prefix received from the probe in order to determine that the read value is the Pressure.
        /// </summary>
        private const char PRESSURE_MESSAGE = 'P';

        /// <summary>
        /// Message prefix received from the probe in order to determine that the read value is the button click.
        /// </summary>
        private const char BUTTON_CLICK_MESSAGE = 'N';

        /// <summary>
        /// Message prefix received from the probe in order to determine that the read value is the RFID value.
        /// </summary>
        private const string RFID_MESSAGE_PREFIX = "GR";

        /// <summary>
        /// Valid Probe Message Pattern
        /// </summary>
        private const string VALID_PROBE_MESSAGE_PATTERN = @"^[TPN][0-9.]+\n$|^(GR)([0-9a-fA-F]+)\n$";

        #region Private Fields

        private readonly IBluetoothService bluetoothService;
        private readonly IPlatformService platformService;
        private readonly IMvxNavigationService navigationService;
        private readonly IResourceLoader resourceLoader;
        private readonly IAnalyticsService analyticsService;
        private readonly IDialogManager dialogManager;
        private readonly IAccountService accountService;
        private readonly IPressureUnitConverterService pressureUnitConverterService;
        private readonly ITreadDepthUnitConverterService treadDepthUnitConverterService;

        // Used to track the BLE connection state
        private bool isConnected;
        /// <summary>
        /// True only while the awaited navigation in ShowBluetoothDevices is in progress;
        /// HandleBluetoothReconnect reads it to skip the reconnect dialog while the selection page
        /// is showing.
        /// </summary>
        private bool isSelectionPageAppearing;

        // Denotes the units the bluetooth probe is currently sending values in
        private PressureUnit? probePressureUnit;
        // Denotes the user's preferred pressure units
        private PressureUnit? userPressureUnit;
        // Denotes the units the bluetooth probe is currently sending values in
        private TreadDepthUnit? probeTreadDepthUnit;
        // Denotes the user's preferred tread depth units
        private TreadDepthUnit? userTreadDepthUnit;
        #endregion

        #region Life Cycle
        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="bluetoothService">BluetoothService</param>
        /// <param name="platformService">PlatformService</param>
        /// <param name="navigationService">Navigation Service</param>
        /// <param name="resourceLoader">Resource Loader</param>
        /// <param name="analyticsService">Analytics Service</param>
        /// <param name="dialogManager">Dialog Manager</param>
        /// <param name="accountService">Account Service</param>
        /// <param name="pressureUnitConverterService">Pressure Unit Conversion Service</param>
        /// <param name="treadDepthUnitConverterService">Tread Depth Unit Conversion Service</param>
        public BluetoothConnectionViewModel(IBluetoothService bluetoothService
            , IPlatformService platformService
            , IMvxNavigationService navigationService
            , IResourceLoader resourceLoader
            , IAnalyticsService analyticsService
            , IDialogManager dialogManager
            , IAccountService accountService
            , IPressureUnitConverterService pressureUnitConverterService
            , ITreadDepthUnitConverterService treadDepthUnitConverterService)
        {
            this.bluetoothService = bluetoothService;
            this.platformService = platformService;
            this.navigationService = navigationService;
            this.resourceLoader = resourceLoader;
            this.analyticsService = analyticsService;
            this.dialogManager = dialogManager;
            this.accountService = accountService;
            this.pressureUnitConverterService = pressureUnitConverterService;
            this.treadDepthUnitConverterService = treadDepthUnitConverterService;

            ShowBluetoothDevicesForConnectionCommand = new MvxAsyncCommand(ShowBluetoothDevices);
            // Writes the field directly rather than through the IsConnected setter, so
            // ConnectionStatusChanged is not raised for the starting state.
            isConnected = this.bluetoothService.IsDeviceConnected;
            IsRfidScanEnabled = false;

            // Probe units come from the service's current device; if none is connected both stay
            // null and readings are dropped until a connect or info update sets them.
            SetProbePressureAndTreadDepthUnits();
            // This is the only call that reads the user's units, so a later change to the current
            // user's settings does not reach this instance.
            SetUserPressureAndTreadDepthUnits();
        }
        #endregion

        #region Command Bindings
        /// <summary>
        /// Pressure and tread-depth handlers receive values already converted to the user's units;
        /// NextMessageReceived gets null event args, and RFIDValueReceived gets only the hex digits
        /// after the prefix.
        /// </summary>
        public EventHandler<double> PressureReceived { get; set; }
        public EventHandler<double> TreadDepthReceived { get; set; }
        public EventHandler NextMessageReceived { get; set; }
        public EventHandler<string> RFIDValueReceived { get; set; }
        public EventHandler<bool> ConnectionStatusChanged { get; set; }
        public IMvxAsyncCommand ShowBluetoothDevicesForConnectionCommand { get; set; }
        #endregion

        #region Bindable Properties
        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                // Raised only on a real change and before SetProperty, so a handler that reads
                // IsConnected still sees the old value while the new one arrives as the argument.
                if (isConnected != value)
                {
                    this.ConnectionStatusChanged?.Invoke(this, value);
                }
                SetProperty(ref isConnected, value);
            }
        }
        /// <summary>
        /// While false, a double press on the probe sends no RFID scan command; the constructor
        /// starts it false.
        /// </summary>
        public bool IsRfidScanEnabled { get; set; }
        public bool IsAllowSelectionPageLandscapeMode { get; set; }
        #endregion

        #region Subscriptions

        public void SubscribeToAllBluetoothEvents()
        {
            // Removing first leaves each of the four handlers attached once, so calling this twice
            // does not deliver every event twice.
            UnsubscribeFromAllBluetoothEvents();

            bluetoothService.DidUpdateValueAsString += ParseBluetoothMessage;
            bluetoothService.DidConnectToDevice += HandleBluetoothProbeConnectionMade;
            bluetoothService.DidDisconnectFromDevice += HandleBluetoothProbeConnectionLost;
            bluetoothService.DeviceInfoUpdated += HandleBluetoothProbeInfoUpdate;
        }

        public void UnsubscribeFromAllBluetoothEvents()
        {
            bluetoothService.DidUpdateValueAsString -= ParseBluetoothMessage;
            bluetoothService.DidConnectToDevice -= HandleBluetoothProbeConnectionMade;
            bluetoothService.DidDisconnectFromDevice -= HandleBluetoothProbeConnectionLost;
            bluetoothService.DeviceInfoUpdated -= HandleBluetoothProbeInfoUpdate;
        }
        #endregion

        #region Commands
        public async Task ShowBluetoothDevices()
        {
            // Opens the selection page with an empty device list; the last argument passes the
            // landscape setting through.
            var viewModelArgs = BaseSelectionArgs.Create(
                    Enumerable.Empty<SelectableBluetoothDevice>(),
                    null,
                    string.Empty,
                    null,
                    null,
                    false,
                    false,
                    false,
                    true,
                    null,
                    null,
                    null,
                    null,
                    IsAllowSelectionPageLandscapeMode);

            // The flag stays true until the awaited navigation returns a result.
            this.isSelectionPageAppearing = true;
            await navigationService.Navigate<BluetoothSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(viewModelArgs);
            this.isSelectionPageAppearing = false;
        }
        #endregion

        #region Probe Connect/Disconnect Events

        protected async Task HandleBluetoothReconnect()
        {
            // The sound plays on every handled loss, even when the dialog below is skipped.
            PlayDisconnectionSound();

            if (isSelectionPageAppearing)
                return;

            var dialogResult = await DisplayProbeReconnectDialog();
            // Only the Ok button, labelled with the Reconnect string, reopens the device list;
            // Cancel ends the flow with nothing more done.
            if (dialogResult.Response == DialogResponse.Ok)
                await ShowBluetoothDevices();
        }
        #endregion

        #region Events

        private void HandleBluetoothProbeConnectionMade(object sender, string e)
        {
            // The setter raises ConnectionStatusChanged only if the state was false; probe units
            // are then re-read from the service's connected device.
            this.IsConnected = true;
            SetProbePressureAndTreadDepthUnits();
        }

        private void HandleBluetoothProbeConnectionLost(object sender, string e)
        {
            // Checking the old state means a second disconnect event while already disconnected
            // plays no sound and shows no second dialog.
            if (this.IsConnected)
            {
                this.IsConnected = false;

                // The reconnect flow shows a dialog and may navigate, so it is posted to the main
                // thread; this handler returns without waiting for it.
                InvokeOnMainThread(async () =>
                {
                    await HandleBluetoothReconnect();
                });
            }
        }

        private void HandleBluetoothProbeInfoUpdate(object sender, TransLogikProbe connectedDevice)
        {
            // Passes the device from the event, which takes precedence over the service's
            // ConnectedDevice when the units are set.
            SetProbePressureAndTreadDepthUnits(connectedDevice);
        }
        #endregion

        #region Bluetooth Probe Messages

        private void PlayDisconnectionSound()
        {
            platformService.PlaySound("bluetooth-disconnect.wav", 1);
        }

        private void ParseBluetoothMessage(object sender, string message)
        {
            if (message == null)
                return;   // No message received

            // Accepts either T, P or N followed by digits and dots, or GR followed by hex digits,
            // each ending in a newline; P32.5 or GR0A1F with a newline pass, while X5 with a
            // newline, or P32.5 without one, are dropped.
            Match match = Regex.Match(message, VALID_PROBE_MESSAGE_PATTERN);
            if (!match.Success)
                return; // Invalid probe message

            // RFID Probe Message Check
            if (match.Groups[1].Success
                && match.Groups[1].Value.Equals(RFID_MESSAGE_PREFIX)
                && match.Groups[2].Success)
            {
                // Group 2 holds only the hex digits, so GR0A1F followed by a newline raises 0A1F.
                this.RFIDValueReceived?.Invoke(this, match.Groups[2].Value);
                return; // RFID Value found
            }

            // Value Read from Probe Check
            if (double.TryParse(Regex.Replace(message, "[^0-9.]", string.Empty), NumberStyles.Any, CultureInfo.CreateSpecificCulture("en-US"), out double incomingProbeValue))
            {
                // Only T, P or N messages reach here; every character except digits and dots was
                // stripped before parsing with en-US rules, so P32.5 with a newline yields 32.5
                // before the first character picks the branch.
                char initialChar = message.First();
                switch (initialChar)
                {
                    case PRESSURE_MESSAGE:
                        // The probe info request is started without being awaited, so the reading
                        // is handled at once.
                        bluetoothService.SendProbeInfoCommandsIfRequiredAsync();
                        HandlePressureMessage(incomingProbeValue);                        
                        break;
                    case TREAD_DEPTH_MESSAGE:
                        bluetoothService.SendProbeInfoCommandsIfRequiredAsync();
                        HandleTreadDepthMessage(incomingProbeValue);
                        break;
                    case BUTTON_CLICK_MESSAGE:
                        // Only N1 and N2, each followed by the newline, act; any other button
                        // value such as N3 is parsed and then ignored.
                        if (message.Equals("N1\n"))
                    {
                            this.NextMessageReceived?.Invoke(this, null);
                    }
                        else if (message.Equals("N2\n"))
                    {
                        HandleButtonDoubleClickedMessage();
                    }

                        break;
                }
            }
            else
            {
                // Reached only by T, P or N messages whose digits fail to parse, such as P1.2.3,
                // since RFID messages returned earlier.
                analyticsService.TrackBluetoothProbeEvent(message);
            }
        }

        private void HandlePressureMessage(double incomingProbeValue)
        {
            // A null result, when the probe's pressure unit is unknown, raises no event, so
            // readings are dropped until the probe's units are set.
            double? convertedPressureValue = ConvertPressureValueBasedOnUserPreference(incomingProbeValue);
            if (convertedPressureValue.HasValue)
                this.PressureReceived?.Invoke(this, convertedPressureValue.Value);
        }

        private void HandleTreadDepthMessage(double incomingProbeValue)
            {
            // Null when either the user's or the probe's tread-depth unit is missing, in which
            // case no event is raised.
            var convertedTreadDepthValue = ConvertTreadDepthBasedOnUserPreference(incomingProbeValue);
            if (convertedTreadDepthValue.HasValue)
                this.TreadDepthReceived?.Invoke(this, convertedTreadDepthValue.Value);
        }

        private void HandleButtonDoubleClickedMessage()
        {
            // The scan command is started without being awaited; the tag value later arrives as a
            // GR message through RFIDValueReceived.
            if (IsRfidScanEnabled)
                bluetoothService.SendRfidScanCommandAsync();
            }

        #endregion

        #region Dialogs

        /// <summary>
        /// The dialog response is compared with DialogResponse.Ok to decide whether to show
        /// the device list again.
        /// </summary>
        private async Task<DialogResult> DisplayProbeReconnectDialog()
        {
            // Ok and Cancel are relabelled with the Reconnect and Continue resource strings.
            Dictionary<DialogResponse, string> reconnectButtons = new Dictionary<DialogResponse, string>
            {
                { DialogResponse.Ok, resourceLoader.GetString("Reconnect") },
                { DialogResponse.Cancel, resourceLoader.GetString("Continue") }
            };

            return await dialogManager.ShowMessageAsync(resourceLoader.GetString("BluetoothDisconnectedMessage"),
                resourceLoader.GetString("BluetoothDisconnectedTitle"),
                DialogButton.OkCancel,
                reconnectButtons);
        }
        #endregion

        #region Unit Conversions
        private double? ConvertPressureValueBasedOnUserPreference(double pressureValueFromProbe)
        {
            double? convertedPressureValue = null;

            // Picks the converter by the probe's unit; a null probe unit leaves the result null,
            // and the user unit is passed as it is, even when null.
            switch (probePressureUnit)
            {
                case PressureUnit.Psi:
                    convertedPressureValue = pressureUnitConverterService.ConvertFromPsi(pressureValueFromProbe, this.userPressureUnit);
                    break;
                case PressureUnit.Bar:
                    convertedPressureValue = pressureUnitConverterService.ConvertFromBar(pressureValueFromProbe, this.userPressureUnit);
                    break;
                case PressureUnit.Kpa:
                    convertedPressureValue = pressureUnitConverterService.ConvertFromKpa(pressureValueFromProbe, this.userPressureUnit);
                    break;
            }

            return convertedPressureValue;
        }

        private double? ConvertTreadDepthBasedOnUserPreference(double treadDepthValueFromProbe)
        {
            double? convertedTreadDepthValue = null;
            
            // Unlike pressure, a missing user tread-depth unit returns null before any conversion,
            // so no tread-depth event is raised without that user setting.
            if (!(this.userTreadDepthUnit.HasValue))
                return convertedTreadDepthValue;

            // ThirtySeconds readings use the 32nds-of-an-inch converter and Inches the
            // decimal-inch one; a null probe unit leaves the result null.
            switch (probeTreadDepthUnit)
            {
                case TreadDepthUnit.Millimeters:
                    convertedTreadDepthValue = treadDepthUnitConverterService.ConvertFromMilliMeter(treadDepthValueFromProbe, this.userTreadDepthUnit.Value);
                    break;
                case TreadDepthUnit.ThirtySeconds:
                    convertedTreadDepthValue = treadDepthUnitConverterService.ConvertFromInches32(treadDepthValueFromProbe, this.userTreadDepthUnit.Value);
                    break;
                case TreadDepthUnit.Inches:
                    convertedTreadDepthValue = treadDepthUnitConverterService.ConvertFromDecimalInches(treadDepthValueFromProbe, this.userTreadDepthUnit.Value);
                    break;
            }

            return convertedTreadDepthValue;
        }

        /// <summary>
        /// Sets the Pressure & Tread Depth Units the user has set in app settings.
        /// </summary>
        private void SetUserPressureAndTreadDepthUnits()
        {
            // A null current user leaves both units null; the casts turn the user's stored values
            // into the nullable enums.
            User currentUser = accountService.CurrentUser;
            this.userPressureUnit = (PressureUnit?)currentUser?.PressureUnit;
            this.userTreadDepthUnit = (TreadDepthUnit?)currentUser?.UOMTreadDepth;
        }

        /// <summary>
        /// Sets the Pressure & Tread Depth Units of the connecting Bluetooth TransLogik Probe.
        /// </summary>
        private void SetProbePressureAndTreadDepthUnits(TransLogikProbe connectedDevice = null)
        {
            // A device passed in wins; otherwise the service's current device is used, and when
            // both are null both probe units become null.
            connectedDevice = connectedDevice ?? bluetoothService.ConnectedDevice;
            probePressureUnit = connectedDevice?.PressureUnit;
            probeTreadDepthUnit = connectedDevice?.TreadDepthUnit;
        }
        #endregion
    }
}
