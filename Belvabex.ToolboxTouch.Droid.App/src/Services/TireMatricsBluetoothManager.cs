using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.Bluetooth;

using Belvabex.ToolboxTouch.Domain;

namespace Belvabex.ToolboxTouch.Droid.App.Services
{
	/// <summary>
	/// The Bluetooth link to the Tirematics (TPMS) dongle chosen on the settings page. A scan lists
	/// the dongles the adapter knows; a connection is made only to a listed one.
	/// </summary>
	public class TireMatricsBluetoothManager
	{
		static readonly Lazy<TireMatricsBluetoothManager> instance = new Lazy<TireMatricsBluetoothManager>(() => new TireMatricsBluetoothManager());

		public static TireMatricsBluetoothManager Instance => instance.Value;

		readonly List<BluetoothDevice> devices = new List<BluetoothDevice>();
		BluetoothDevice connectedDevice;

		TireMatricsBluetoothManager()
		{
		}

		/// <summary>Raised with the dongle's name once connected.</summary>
		public event EventHandler<string> DeviceConnected;

		/// <summary>Raised with the dongle's name once disconnected.</summary>
		public event EventHandler<string> DeviceDisconnected;

		public bool IsAnyDeviceConnected() => connectedDevice != null;

		public BluetoothDevice GetConnectedDevice() => connectedDevice;

		/// <summary>
		/// Refreshes the list of dongles from the adapter; a switched-off adapter lists none.
		/// </summary>
		public Task ScanDevicesAsync()
		{
			var adapter = BluetoothAdapter.DefaultAdapter;
			lock (devices)
			{
				devices.Clear();
				if (adapter.IsEnabled)
				{
					devices.AddRange(adapter.BondedDevices.Where(d => !string.IsNullOrWhiteSpace(d.Name)));
				}
			}

			return Task.CompletedTask;
		}

		/// <summary>The dongles found by the last scan, as entries for the search page.</summary>
		public SearchViewHelper[] GetDeviceList()
		{
			lock (devices)
			{
				return devices.Select(d => new SearchViewHelper { Key = d.Address, Value = d.Name }).ToArray();
			}
		}

		public async Task ConnectToDeviceAsync(string deviceName)
		{
			if (connectedDevice != null && connectedDevice.Name == deviceName)
			{
				return;
			}

			BluetoothDevice device;
			lock (devices)
			{
				device = devices.FirstOrDefault(d => d.Name == deviceName);
			}

			if (device == null)
			{
				return;
			}

			await DisconnectToDeviceAsync();
			connectedDevice = device;
			DeviceConnected?.Invoke(this, device.Name);
		}

		public Task DisconnectToDeviceAsync()
		{
			var device = connectedDevice;
			if (device != null)
			{
				connectedDevice = null;
				DeviceDisconnected?.Invoke(this, device.Name);
			}

			return Task.CompletedTask;
		}
	}
}
