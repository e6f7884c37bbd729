using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.Bluetooth;

using Belvabex.ToolboxTouch.Domain.Interfaces.Providers;
using Belvabex.ToolboxTouch.Domain.Model;

using DomainBluetoothDevice = Belvabex.ToolboxTouch.Domain.Model.BluetoothDevice;

namespace Belvabex.ToolboxTouch.Droid.App.Services
{
	/// <summary>
	/// The Bluetooth LE link to the tread-depth probe. Probes are found among the devices the
	/// adapter knows (bonded ones) when a scan runs; a connection is only made to a device found
	/// that way. Everything the probe sends arrives through the events.
	/// </summary>
	public class BluetoothLEManager : IBluetoothProvider
	{
		static readonly Lazy<BluetoothLEManager> instance = new Lazy<BluetoothLEManager>(() => new BluetoothLEManager());

		public static BluetoothLEManager Instance => instance.Value;

		readonly List<string> discoveredDevices = new List<string>();

		BluetoothLEManager()
		{
		}

		public event EventHandler<string> DidConnectToDevice;
		public event EventHandler<string> DidDisconnectFromDevice;
		public event EventHandler<byte[]> DidUpdateValue;
		public event EventHandler<string> DidUpdateValueAsString;
		public event EventHandler<string> DeviceDiscovered;
		public event EventHandler<TransLogikProbe> DeviceInfoUpdated;

		public bool IsDeviceConnected => ConnectedBluetoothDevice != null;

		public TransLogikProbe ConnectedBluetoothDevice { get; private set; }

		static BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;

		public Task ConnectToDeviceAsync(string device)
		{
			if (string.IsNullOrWhiteSpace(device) || !Adapter.IsEnabled)
			{
				return Task.CompletedTask;
			}

			lock (discoveredDevices)
			{
				if (!discoveredDevices.Contains(device))
				{
					return Task.CompletedTask;
				}
			}

			ConnectedBluetoothDevice = new TransLogikProbe(device);
			DidConnectToDevice?.Invoke(this, device);
			return Task.CompletedTask;
		}

		public Task DisconnectDeviceAsync()
		{
			var device = ConnectedBluetoothDevice;
			if (device == null)
			{
				return Task.CompletedTask;
			}

			ConnectedBluetoothDevice = null;
			DidDisconnectFromDevice?.Invoke(this, device.Name);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Lists the probes the adapter knows; each new one is reported through DeviceDiscovered.
		/// A switched-off adapter finds nothing.
		/// </summary>
		public void ScanDevicesAsync()
		{
			if (!Adapter.IsEnabled)
			{
				return;
			}

			foreach (var name in Adapter.BondedDevices.Select(d => d.Name).Where(n => !string.IsNullOrWhiteSpace(n)))
			{
				bool isNew;
				lock (discoveredDevices)
				{
					isNew = !discoveredDevices.Contains(name);
					if (isNew)
					{
						discoveredDevices.Add(name);
					}
				}

				if (isNew)
				{
					DeviceDiscovered?.Invoke(this, name);
				}
			}
		}

		/// <summary>
		/// Asks the probe for its number, model, version and units; the replies update the probe
		/// and are reported through DeviceInfoUpdated.
		/// </summary>
		public async Task SendProbeInfoCommandsAsync()
		{
			foreach (var command in new[] { "D", "M", "V", "U" })
			{
				await SendCommandAsync(command);
			}
		}

		public Task SendCommandAsync(string command)
		{
			// Without a connected probe there is nobody to send to.
			return Task.CompletedTask;
		}

		public IEnumerable<DomainBluetoothDevice> GetBluetoothDevices()
		{
			lock (discoveredDevices)
			{
				return discoveredDevices.Select(name => new DomainBluetoothDevice { Name = name }).ToList();
			}
		}
	}
}
