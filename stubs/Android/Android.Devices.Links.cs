// Device stand-in: the links of the Android SDK to a device outside the phone, as plain as lets the app's
// code run. Android.Bluetooth's GATT client (BluetoothDevice.ConnectGatt, BluetoothGatt, BluetoothGattCallback,
// services, characteristics, descriptors with write and notify) talks to the remote device's GATT server
// (IGattServer, a pretend device); the callbacks come one after another on the Bluetooth stack's own thread.
// Android.Hardware.Usb's UsbDeviceConnection hands the bulk transfers to the plugged-in device (IUsbFunction).
// Java.Util.UUID is the identifier both use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object, IEquatable<UUID>
    {
        readonly Guid value;

        UUID(Guid value) { this.value = value; }

        public static UUID FromString(string name) => new UUID(Guid.Parse(name));

        public bool Equals(UUID other) => other != null && other.value == value;

        public override bool Equals(object obj) => Equals(obj as UUID);

        public override int GetHashCode() => value.GetHashCode();

        public override string ToString() => value.ToString("D");
    }
}

namespace Android.Bluetooth
{
    using Java.Util;

    public enum GattStatus { Success = 0, Failure = 257 }

    public enum ProfileState { Disconnected = 0, Connecting = 1, Connected = 2, Disconnecting = 3 }

    [Flags]
    public enum GattProperty { Read = 2, WriteNoResponse = 4, Write = 8, Notify = 16 }

    [Flags]
    public enum GattPermission { Read = 1, Write = 16 }

    [Flags]
    public enum GattDescriptorPermission { Read = 1, Write = 16 }

    public enum GattServiceType { Primary = 0, Secondary = 1 }

    /// <summary>The GATT server of a remote device: its services, and what it does with a value written to it.</summary>
    public interface IGattServer
    {
        IList<BluetoothGattService> Services { get; }

        void OnWrite(BluetoothGattCharacteristic characteristic, byte[] value);
    }

    public partial class BluetoothDevice
    {
        /// <summary>The device's GATT server; null for a device that has none.</summary>
        internal IGattServer GattServer { get; set; }

        /// <summary>The last connection made to the device, over which its server notifies.</summary>
        internal BluetoothGatt Connection { get; private set; }

        /// <summary>Connects when the device is in range with a GATT server; the callback hears the outcome.</summary>
        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback)
        {
            var gatt = new BluetoothGatt(this, callback);
            var reachable = GattServer != null && BluetoothAdapter.DefaultAdapter.IsEnabled && BluetoothAdapter.DefaultAdapter.InRange.Contains(this);
            if (reachable) Connection = gatt;
            gatt.Post(() => callback.OnConnectionStateChange(gatt, reachable ? GattStatus.Success : GattStatus.Failure,
                reachable ? ProfileState.Connected : ProfileState.Disconnected));
            return gatt;
        }
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState) { }

        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status) { }

        public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) { }

        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic) { }

        public virtual void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status) { }
    }

    public class BluetoothGatt : Java.Lang.Object
    {
        readonly BluetoothGattCallback callback;
        readonly object queueLock = new object();
        Task queue = Task.CompletedTask;
        List<BluetoothGattService> services = new List<BluetoothGattService>();
        bool isConnected = true;

        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
        {
            Device = device;
            this.callback = callback;
        }

        public BluetoothDevice Device { get; }

        public IList<BluetoothGattService> Services => services;

        /// <summary>Runs the action after those posted before it, off the caller's thread.</summary>
        internal void Post(Action action)
        {
            lock (queueLock) queue = queue.ContinueWith(_ => action(), TaskScheduler.Default);
        }

        public bool DiscoverServices()
        {
            Post(() =>
            {
                services = Device.GattServer?.Services.ToList() ?? new List<BluetoothGattService>();
                callback.OnServicesDiscovered(this, GattStatus.Success);
            });
            return true;
        }

        public BluetoothGattService GetService(UUID uuid) => services.FirstOrDefault(s => s.Uuid.Equals(uuid));

        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable) => characteristic != null;

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
        {
            Post(() => callback.OnDescriptorWrite(this, descriptor, GattStatus.Success));
            return descriptor != null;
        }

        /// <summary>Hands the characteristic's value to the remote device; the callback hears that it was written.</summary>
        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            var value = characteristic?.GetValue();
            if (value == null || !isConnected) return false;
            Post(() =>
            {
                Device.GattServer?.OnWrite(characteristic, value);
                callback.OnCharacteristicWrite(this, characteristic, GattStatus.Success);
            });
            return true;
        }

        /// <summary>The remote device notifies a new value of one of its characteristics, if notifications are on.</summary>
        internal void Notify(BluetoothGattCharacteristic characteristic, byte[] value)
        {
            var cccd = characteristic.Descriptors.FirstOrDefault(d => d.Uuid.Equals(BluetoothGattDescriptor.ClientCharacteristicConfiguration));
            if (!isConnected || cccd?.GetValue()?.SequenceEqual(BluetoothGattDescriptor.EnableNotificationValue) != true) return;
            Post(() =>
            {
                characteristic.SetValue(value);
                callback.OnCharacteristicChanged(this, characteristic);
            });
        }

        public void Disconnect()
        {
            if (!isConnected) return;
            isConnected = false;
            Post(() => callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected));
        }

        public void Close() => isConnected = false;
    }

    public class BluetoothGattService : Java.Lang.Object
    {
        readonly List<BluetoothGattCharacteristic> characteristics = new List<BluetoothGattCharacteristic>();

        public BluetoothGattService(UUID uuid, GattServiceType serviceType) { Uuid = uuid; }

        public UUID Uuid { get; }

        public IList<BluetoothGattCharacteristic> Characteristics => characteristics;

        public bool AddCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            characteristics.Add(characteristic);
            return true;
        }

        public BluetoothGattCharacteristic GetCharacteristic(UUID uuid) => characteristics.FirstOrDefault(c => c.Uuid.Equals(uuid));
    }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        readonly List<BluetoothGattDescriptor> descriptors = new List<BluetoothGattDescriptor>();
        byte[] value;

        public BluetoothGattCharacteristic(UUID uuid, GattProperty properties, GattPermission permissions)
        {
            Uuid = uuid;
            Properties = properties;
        }

        public UUID Uuid { get; }

        public GattProperty Properties { get; }

        public IList<BluetoothGattDescriptor> Descriptors => descriptors;

        public bool AddDescriptor(BluetoothGattDescriptor descriptor)
        {
            descriptor.Characteristic = this;
            descriptors.Add(descriptor);
            return true;
        }

        public BluetoothGattDescriptor GetDescriptor(UUID uuid) => descriptors.FirstOrDefault(d => d.Uuid.Equals(uuid));

        public byte[] GetValue() => value;

        public bool SetValue(byte[] value)
        {
            this.value = value;
            return true;
        }

        public bool SetValue(string value) => SetValue(System.Text.Encoding.UTF8.GetBytes(value));

        public string GetStringValue(int offset) => value == null ? null : System.Text.Encoding.UTF8.GetString(value, offset, value.Length - offset);
    }

    public class BluetoothGattDescriptor : Java.Lang.Object
    {
        /// <summary>The descriptor a client writes to switch a characteristic's notifications on.</summary>
        internal static readonly UUID ClientCharacteristicConfiguration = UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");

        byte[] value;

        public static IList<byte> EnableNotificationValue { get; } = Array.AsReadOnly(new byte[] { 1, 0 });

        public BluetoothGattDescriptor(UUID uuid, GattDescriptorPermission permissions) { Uuid = uuid; }

        public UUID Uuid { get; }

        public BluetoothGattCharacteristic Characteristic { get; internal set; }

        public byte[] GetValue() => value;

        public bool SetValue(byte[] value)
        {
            this.value = value;
            return true;
        }
    }
}

namespace Android.Hardware.Usb
{
    public enum UsbAddressing { Out = 0, XferBulk = 2, In = 128 }

    /// <summary>What a plugged-in device does with the host's bulk transfers.</summary>
    public interface IUsbFunction
    {
        /// <summary>The host sends bytes to the device.</summary>
        void Receive(byte[] data);

        /// <summary>The device's next bytes for the host, waiting up to the timeout; an empty array when none came.</summary>
        byte[] Send(int maxLength, int timeout);
    }

    public partial class UsbDevice
    {
        /// <summary>The device's one interface: a bulk endpoint in and one out.</summary>
        readonly UsbInterface usbInterface = new UsbInterface(new UsbEndpoint(UsbAddressing.In), new UsbEndpoint(UsbAddressing.Out));

        internal IUsbFunction Function { get; set; }

        public int InterfaceCount => 1;

        public UsbInterface GetInterface(int index) => usbInterface;
    }

    public class UsbInterface : Java.Lang.Object
    {
        readonly UsbEndpoint[] endpoints;

        internal UsbInterface(params UsbEndpoint[] endpoints) { this.endpoints = endpoints; }

        public int EndpointCount => endpoints.Length;

        public UsbEndpoint GetEndpoint(int index) => endpoints[index];
    }

    public class UsbEndpoint : Java.Lang.Object
    {
        internal UsbEndpoint(UsbAddressing direction) { Direction = direction; }

        public UsbAddressing Direction { get; }

        public UsbAddressing Type => UsbAddressing.XferBulk;
    }

    public class UsbDeviceConnection : Java.Lang.Object
    {
        readonly UsbDevice device;
        bool isOpen = true;

        internal UsbDeviceConnection(UsbDevice device) { this.device = device; }

        public bool ClaimInterface(UsbInterface usbInterface, bool force) => isOpen;

        public bool ReleaseInterface(UsbInterface usbInterface) => isOpen;

        /// <summary>Out: the bytes go to the device. In: the device's bytes fill the buffer. The count moved, or -1.</summary>
        public int BulkTransfer(UsbEndpoint endpoint, byte[] buffer, int length, int timeout)
        {
            if (!isOpen || !UsbManager.IsAttached(device) || device.Function == null) return -1;
            if (endpoint.Direction == UsbAddressing.Out)
            {
                device.Function.Receive(buffer.Take(length).ToArray());
                return length;
            }
            var data = device.Function.Send(length, timeout);
            Array.Copy(data, buffer, data.Length);
            return data.Length == 0 ? -1 : data.Length;
        }

        public void Close() => isOpen = false;
    }
}
