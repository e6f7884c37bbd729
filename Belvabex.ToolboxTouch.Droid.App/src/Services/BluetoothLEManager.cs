using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Android.Bluetooth;

using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Providers;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Services.Providers.Bluetooth;

using Java.Util;

using AndroidBluetoothDevice = Android.Bluetooth.BluetoothDevice;
using DomainBluetoothDevice = Belvabex.ToolboxTouch.Domain.Model.BluetoothDevice;

namespace Belvabex.ToolboxTouch.Droid.App.Services
{
	/// <summary>
	/// The Bluetooth LE link to the tread-depth probe. Probes are the devices the adapter knows (bonded
	/// ones) and those a discovery finds (handed in by the receiver); a connection is made over GATT to
	/// the probe's service (TransLogik or TLGX). Commands are written to its RX characteristic; what the
	/// probe notifies on TX arrives through the events, and its info replies update the connected probe.
	/// </summary>
	public class BluetoothLEManager : IBluetoothProvider
	{
		static readonly Lazy<BluetoothLEManager> instance = new Lazy<BluetoothLEManager>(() => new BluetoothLEManager());

		static readonly UUID ClientCharacteristicConfiguration = UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");

		public static BluetoothLEManager Instance => instance.Value;

		readonly List<AndroidBluetoothDevice> discoveredDevices = new List<AndroidBluetoothDevice>();

		GattCallback link;
		BluetoothGatt gatt;
		BluetoothGattCharacteristic rx;
		bool isTlgxProbe;
		SemaphoreSlim writeLock;
		TaskCompletionSource<bool> connecting;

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

		/// <summary>
		/// Connects over GATT to the probe of that name and completes once its notifications are on, or
		/// once the link is refused.
		/// </summary>
		public async Task ConnectToDeviceAsync(string device)
		{
			if (string.IsNullOrWhiteSpace(device) || !Adapter.IsEnabled)
			{
				return;
			}

			AndroidBluetoothDevice found;
			lock (discoveredDevices)
			{
				found = discoveredDevices.FirstOrDefault(d => d.Name == device);
			}

			if (found == null)
			{
				return;
			}

			await DisconnectDeviceAsync();
			connecting = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			writeLock = new SemaphoreSlim(1);
			link = new GattCallback(this);
			found.ConnectGatt(Android.App.Application.Context, false, link);
			await connecting.Task;
		}

		public Task DisconnectDeviceAsync()
		{
			var current = gatt;
			if (current != null)
			{
				current.Disconnect();
				Dropped(link, current);
			}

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

			foreach (var device in Adapter.BondedDevices)
			{
				AddDiscoveredDevice(device);
			}
		}

		/// <summary>A device a discovery found (or a bonded one); a new one with a name is reported through DeviceDiscovered.</summary>
		public void AddDiscoveredDevice(AndroidBluetoothDevice device)
		{
			if (string.IsNullOrWhiteSpace(device?.Name))
			{
				return;
			}

			lock (discoveredDevices)
			{
				if (discoveredDevices.Any(d => d.Address == device.Address))
				{
					return;
				}
				discoveredDevices.Add(device);
			}

			DeviceDiscovered?.Invoke(this, device.Name);
		}

		/// <summary>
		/// Asks the probe for its number, model, version, units and H register; the replies update the
		/// probe and are reported through DeviceInfoUpdated.
		/// </summary>
		public async Task SendProbeInfoCommandsAsync()
		{
			var modelCommand = isTlgxProbe ? Constants.TransLogikProbe.MODEL_TYPE_CMD_FOR_TLGX : Constants.TransLogikProbe.MODEL_TYPE_CMD;
			foreach (var command in new[] { Constants.TransLogikProbe.DEVICE_NUMBER_CMD, modelCommand, Constants.TransLogikProbe.SOFTWARE_VERSION_CMD, Constants.TransLogikProbe.UNIT_CMD, Constants.TransLogikProbe.H_REGISTER_CMD })
			{
				await SendCommandAsync(command);
			}
		}

		/// <summary>Writes the command to the probe's RX characteristic, one write at a time.</summary>
		public async Task SendCommandAsync(string command)
		{
			var current = gatt;
			var characteristic = rx;
			var lockForWrite = writeLock;
			if (current == null || characteristic == null)
			{
				return;
			}

			await lockForWrite.WaitAsync();
			characteristic.SetValue(Encoding.ASCII.GetBytes(command));
			if (!current.WriteCharacteristic(characteristic))
			{
				lockForWrite.Release();
			}
		}

		public IEnumerable<DomainBluetoothDevice> GetBluetoothDevices()
		{
			lock (discoveredDevices)
			{
				return discoveredDevices.Select(d => d.Name).Distinct().Select(name => new DomainBluetoothDevice { Name = name }).ToList();
			}
		}

		/// <summary>The link to the probe is gone (closed here or lost): the probe is no longer connected.</summary>
		void Dropped(GattCallback droppedLink, BluetoothGatt lost)
		{
			lost.Close();
			if (droppedLink != link)
			{
				return;
			}

			link = null;
			gatt = null;
			rx = null;
			connecting?.TrySetResult(false);
			var device = ConnectedBluetoothDevice;
			ConnectedBluetoothDevice = null;
			if (device != null)
			{
				DidDisconnectFromDevice?.Invoke(this, device.Name);
			}
		}

		/// <summary>Finds the probe's service, keeps its RX characteristic and switches TX notifications on.</summary>
		void OnServicesDiscovered(BluetoothGatt current)
		{
			var tlgxService = current.GetService(UUID.FromString(TranslogikTlgxCharacteristics.SERVICE_UUID));
			var service = current.GetService(UUID.FromString(TranslogikCharacteristics.SERVICE_UUID));
			isTlgxProbe = service == null && tlgxService != null;
			var tx = isTlgxProbe
				? tlgxService.GetCharacteristic(UUID.FromString(TranslogikTlgxCharacteristics.TX_UUID))
				: service?.GetCharacteristic(UUID.FromString(TranslogikCharacteristics.TX_UUID));
			rx = isTlgxProbe
				? tlgxService.GetCharacteristic(UUID.FromString(TranslogikTlgxCharacteristics.RX_UUID))
				: service?.GetCharacteristic(UUID.FromString(TranslogikCharacteristics.RX_UUID));
			var descriptor = tx?.GetDescriptor(ClientCharacteristicConfiguration);
			if (rx == null || descriptor == null || !current.SetCharacteristicNotification(tx, true))
			{
				current.Disconnect();
				Dropped(link, current);
				return;
			}

			descriptor.SetValue(BluetoothGattDescriptor.EnableNotificationValue.ToArray());
			current.WriteDescriptor(descriptor);
		}

		void OnNotificationsOn(BluetoothGatt current)
		{
			ConnectedBluetoothDevice = new TransLogikProbe(current.Device.Name);
			DidConnectToDevice?.Invoke(this, current.Device.Name);
			connecting.TrySetResult(true);
		}

		void OnValueReceived(byte[] value)
		{
			var text = Encoding.ASCII.GetString(value);
			DidUpdateValue?.Invoke(this, value);
			DidUpdateValueAsString?.Invoke(this, text);
			var probe = ConnectedBluetoothDevice;
			if (probe != null && probe.UpdateDeviceInfo(text))
			{
				DeviceInfoUpdated?.Invoke(this, probe);
			}
		}

		/// <summary>Hands the GATT events of the current link to the manager; those of an older link are dropped.</summary>
		class GattCallback : BluetoothGattCallback
		{
			readonly BluetoothLEManager manager;

			public GattCallback(BluetoothLEManager manager)
			{
				this.manager = manager;
			}

			bool IsCurrent => manager.link == this;

			public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
			{
				if (newState == ProfileState.Connected && IsCurrent)
				{
					manager.gatt = gatt;
					gatt.DiscoverServices();
				}
				else if (newState == ProfileState.Disconnected)
				{
					manager.Dropped(this, gatt);
				}
			}

			public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
			{
				if (IsCurrent)
				{
					manager.OnServicesDiscovered(gatt);
				}
			}

			public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
			{
				if (IsCurrent)
				{
					manager.OnNotificationsOn(gatt);
				}
			}

			public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
			{
				if (IsCurrent)
				{
					manager.writeLock.Release();
				}
			}

			public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
			{
				if (IsCurrent)
				{
					manager.OnValueReceived(characteristic.GetValue());
				}
			}
		}
	}
}
