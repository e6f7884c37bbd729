using System;

using Android.Bluetooth;
using Android.Content;

using Belvabex.ToolboxTouch.Droid.App.Services;

namespace Belvabex.ToolboxTouch.Droid.App.BroadcastReceivers
{
	/// <summary>
	/// Follows the Bluetooth discovery broadcasts on the probe selection page: whether a discovery
	/// is running (DeviceDiscoverStatusChanged), and each device found, handed to the probe manager.
	/// </summary>
	public class BluetoothProbeDeviceReceiver : BroadcastReceiver
	{
		/// <summary>The device's Bluetooth adapter, which runs the discovery.</summary>
		public static BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;

		/// <summary>True when a discovery starts, false when it finishes.</summary>
		public event EventHandler<bool> DeviceDiscoverStatusChanged;

		public override void OnReceive(Context context, Intent intent)
		{
			switch (intent?.Action)
			{
				case BluetoothDevice.ActionFound:
					BluetoothLEManager.Instance.AddDiscoveredDevice(intent.GetParcelableExtra(BluetoothDevice.ExtraDevice) as BluetoothDevice);
					break;
				case BluetoothAdapter.ActionDiscoveryStarted:
					DeviceDiscoverStatusChanged?.Invoke(this, true);
					break;
				case BluetoothAdapter.ActionDiscoveryFinished:
					DeviceDiscoverStatusChanged?.Invoke(this, false);
					break;
			}
		}
	}
}
