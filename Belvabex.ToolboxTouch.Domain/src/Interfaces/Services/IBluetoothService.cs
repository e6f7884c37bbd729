/*
 * Declares a device connection contract. Five events carry connect, disconnect, string value,
 * discovery and device-info updates. IsDeviceConnected and ConnectedDevice expose the current
 * state, and async methods connect by a string identifier, disconnect and send commands.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IBluetoothService
    {
        event EventHandler<string> DidConnectToDevice;

        event EventHandler<string> DidDisconnectFromDevice;

        event EventHandler<string> DidUpdateValueAsString;

        event EventHandler<string> DeviceDiscovered;

        event EventHandler<TransLogikProbe> DeviceInfoUpdated;

        bool IsDeviceConnected { get; }

        TransLogikProbe ConnectedDevice { get; }

        Task ConnectToDeviceAsync(string device);

        Task DisconnectDeviceAsync();

        /// <summary>
        /// Returns void, so callers cannot await the scan or catch its exceptions through a Task.
        /// </summary>
        void ScanDevicesAsync();

        Task SendProbeInfoCommandsAsync();

        Task SendProbeInfoCommandsIfRequiredAsync();

        IEnumerable<BluetoothDevice> GetBluetoothDevices();

        Task SendRfidScanCommandAsync();
    }
}
