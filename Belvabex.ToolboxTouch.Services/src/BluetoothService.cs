using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Providers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Services
{
    /// <summary>
    /// The app's side of the Bluetooth tread-depth probe, over the platform's Bluetooth provider:
    /// it passes the provider's events on unchanged, and adds the RFID scan command and the
    /// one-time request for the probe's details (number, model, version and units).
    /// </summary>
    public class BluetoothService : IBluetoothService
    {
        private readonly IBluetoothProvider bluetoothProvider;
        private readonly object probeInfoLock = new object();
        private bool isProbeInfoRequested;

        public BluetoothService(IBluetoothProvider bluetoothProvider)
        {
            this.bluetoothProvider = bluetoothProvider;

            bluetoothProvider.DidConnectToDevice += OnDidConnectToDevice;
            bluetoothProvider.DidDisconnectFromDevice += OnDidDisconnectFromDevice;
            bluetoothProvider.DidUpdateValueAsString += (sender, value) => DidUpdateValueAsString?.Invoke(this, value);
            bluetoothProvider.DeviceDiscovered += (sender, device) => DeviceDiscovered?.Invoke(this, device);
            bluetoothProvider.DeviceInfoUpdated += (sender, probe) => DeviceInfoUpdated?.Invoke(this, probe);
        }

        public event EventHandler<string> DidConnectToDevice;

        public event EventHandler<string> DidDisconnectFromDevice;

        public event EventHandler<string> DidUpdateValueAsString;

        public event EventHandler<string> DeviceDiscovered;

        public event EventHandler<TransLogikProbe> DeviceInfoUpdated;

        public bool IsDeviceConnected => bluetoothProvider.IsDeviceConnected;

        public TransLogikProbe ConnectedDevice => bluetoothProvider.ConnectedBluetoothDevice;

        public Task ConnectToDeviceAsync(string device)
        {
            return bluetoothProvider.ConnectToDeviceAsync(device);
        }

        public Task DisconnectDeviceAsync()
        {
            return bluetoothProvider.DisconnectDeviceAsync();
        }

        public void ScanDevicesAsync()
        {
            bluetoothProvider.ScanDevicesAsync();
        }

        public IEnumerable<BluetoothDevice> GetBluetoothDevices()
        {
            return bluetoothProvider.GetBluetoothDevices() ?? new List<BluetoothDevice>();
        }

        /// <summary>
        /// Asks the connected probe for its details; they come back through DeviceInfoUpdated.
        /// Nothing is sent without a connected probe.
        /// </summary>
        public async Task SendProbeInfoCommandsAsync()
        {
            if (!IsDeviceConnected)
            {
                return;
            }
            lock (probeInfoLock)
            {
                isProbeInfoRequested = true;
            }
            await bluetoothProvider.SendProbeInfoCommandsAsync();
        }

        /// <summary>
        /// Sends the probe-info commands only while the connected probe's pressure or tread-depth
        /// unit is still unknown, and only once per connection, so it can be called on every
        /// reading: readings cannot be converted until both units are known.
        /// </summary>
        public async Task SendProbeInfoCommandsIfRequiredAsync()
        {
            if (!IsDeviceConnected)
            {
                return;
            }

            var probe = ConnectedDevice;
            var isProbeInfoMissing = probe == null || probe.PressureUnit == null || probe.TreadDepthUnit == null;
            lock (probeInfoLock)
            {
                if (!isProbeInfoMissing || isProbeInfoRequested)
                {
                    return;
                }
                isProbeInfoRequested = true;
            }
            await bluetoothProvider.SendProbeInfoCommandsAsync();
        }

        /// <summary>
        /// Tells the connected probe to read an RFID tag; the tag arrives as a probe message.
        /// </summary>
        public async Task SendRfidScanCommandAsync()
        {
            if (!IsDeviceConnected)
            {
                return;
            }
            await bluetoothProvider.SendCommandAsync(Constants.TransLogikProbe.RFID_SCAN_CMD);
        }

        private void OnDidConnectToDevice(object sender, string device)
        {
            // A new connection may be a different probe, so its details are asked for again.
            lock (probeInfoLock)
            {
                isProbeInfoRequested = false;
            }
            DidConnectToDevice?.Invoke(this, device);
        }

        private void OnDidDisconnectFromDevice(object sender, string device)
        {
            lock (probeInfoLock)
            {
                isProbeInfoRequested = false;
            }
            DidDisconnectFromDevice?.Invoke(this, device);
        }
    }
}
