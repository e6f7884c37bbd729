/*
 * Declares a Bluetooth link to a probe. Callers scan, connect by a device string, send commands,
 * and listen to events for connection changes, discovered devices, incoming values as bytes or
 * strings, and updated probe info. The connection state and the connected TransLogikProbe are
 * exposed as read-only properties.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Providers
{
    public interface IBluetoothProvider
    {
        event EventHandler<string> DidConnectToDevice;
        event EventHandler<string> DidDisconnectFromDevice;
        event EventHandler<Byte[]> DidUpdateValue;
        event EventHandler<string> DidUpdateValueAsString;
        event EventHandler<string> DeviceDiscovered;
        event EventHandler<TransLogikProbe> DeviceInfoUpdated;

        bool IsDeviceConnected { get; }
        TransLogikProbe ConnectedBluetoothDevice { get; }

        Task ConnectToDeviceAsync(string device);
        Task DisconnectDeviceAsync();
        void ScanDevicesAsync();
        Task SendProbeInfoCommandsAsync();
        Task SendCommandAsync(string command);
        IEnumerable<BluetoothDevice> GetBluetoothDevices();
    }
}
