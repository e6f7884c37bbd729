// Device stand-in: pretend devices that a test or the start places on the stand-in device. A pretend
// TransLogik probe comes into Bluetooth range, serves the probe's GATT service (the phone writes commands
// to RX, the probe notifies on TX), answers the probe's commands (device number, model, version, units,
// H register) and sends the readings it is given ("T12.5", "P8.5", "N1"), each line ending in "\n".
// Pretend USB dongles plug into the USB port: the STE dongle pushes each reading it is given as one frame
// (the bit fields that SteSensorDataDecoder reads, FF and FE escaped as FE 01 and FE 00, the frame closed by
// FF); the LDL dongle keeps the readings it has heard and answers a request with one line per sensor,
// "id,pressure in bar,rssi", closed by an empty line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Bluetooth;
using Android.Hardware.Usb;
using Java.Util;

namespace Android.Devices.Pretend
{
    public class PretendProbe : IGattServer
    {
        const string ServiceUuid = "DA2B84F1-6279-48DE-BDC0-AFBEA0226079";
        const string RxUuid = "18CDA784-4BD3-4370-85BB-BFED91EC86AF";
        const string TxUuid = "BF03260C-7205-4C25-AF43-93B1C299D159";
        const string ClientCharacteristicConfigurationUuid = "00002902-0000-1000-8000-00805f9b34fb";

        readonly Dictionary<string, string> answers;
        readonly BluetoothGattCharacteristic tx;

        public PretendProbe(string name, string number, string model, string version, string units)
        {
            Device = new BluetoothDevice { Name = name, Address = "00:1E:C0:00:00:01", GattServer = this };
            answers = new Dictionary<string, string>
            {
                ["D\r"] = "D" + number,
                ["MODEL=?\r"] = "MODEL=" + model,
                ["V\r"] = "V" + version,
                ["U\r"] = units,
                ["H\r"] = "H01,0",
            };
            var service = new BluetoothGattService(UUID.FromString(ServiceUuid), GattServiceType.Primary);
            service.AddCharacteristic(new BluetoothGattCharacteristic(UUID.FromString(RxUuid), GattProperty.Write, GattPermission.Write));
            tx = new BluetoothGattCharacteristic(UUID.FromString(TxUuid), GattProperty.Notify, GattPermission.Read);
            tx.AddDescriptor(new BluetoothGattDescriptor(UUID.FromString(ClientCharacteristicConfigurationUuid), GattDescriptorPermission.Write));
            service.AddCharacteristic(tx);
            Services = new[] { service };
        }

        public BluetoothDevice Device { get; }

        public IList<BluetoothGattService> Services { get; }

        /// <summary>The probe comes into Bluetooth range of the device.</summary>
        public void Place() => BluetoothAdapter.DefaultAdapter.SetInRange(Device, true);

        /// <summary>The probe leaves Bluetooth range: a connection to it drops.</summary>
        public void Remove()
        {
            BluetoothAdapter.DefaultAdapter.SetInRange(Device, false);
            Device.Connection?.Disconnect();
        }

        /// <summary>The probe sends a reading, e.g. "T12.5" (tread depth) or "P8.5" (pressure), in its units.</summary>
        public void SendReading(string reading) => Send(reading);

        public void OnWrite(BluetoothGattCharacteristic characteristic, byte[] value)
        {
            if (answers.TryGetValue(Encoding.ASCII.GetString(value), out var answer)) Send(answer);
        }

        void Send(string line) => Device.Connection?.Notify(tx, Encoding.ASCII.GetBytes(line + "\n"));
    }

    /// <summary>A USB dongle: plugged in or pulled out, with the bytes it has for the host.</summary>
    public abstract class PretendUsbDongle : IUsbFunction
    {
        static int nextAddress = 1;
        readonly Queue<byte> outgoing = new Queue<byte>();
        readonly SemaphoreSlim available = new SemaphoreSlim(0);

        protected PretendUsbDongle(string productName)
        {
            Device = new UsbDevice { DeviceName = "/dev/bus/usb/001/" + Interlocked.Increment(ref nextAddress).ToString("000"), ProductName = productName, Function = this };
        }

        public UsbDevice Device { get; }

        public void Place() => UsbManager.Plug(Device, true);

        public void Remove() => UsbManager.Plug(Device, false);

        public virtual void Receive(byte[] data) { }

        public byte[] Send(int maxLength, int timeout)
        {
            if (!available.Wait(timeout)) return Array.Empty<byte>();
            lock (outgoing)
            {
                var data = new List<byte>();
                while (outgoing.Count > 0 && data.Count < maxLength) data.Add(outgoing.Dequeue());
                if (outgoing.Count > 0) available.Release();
                return data.ToArray();
            }
        }

        protected void Enqueue(IEnumerable<byte> data)
        {
            lock (outgoing)
            {
                var wasEmpty = outgoing.Count == 0;
                foreach (var b in data) outgoing.Enqueue(b);
                if (wasEmpty && outgoing.Count > 0) available.Release();
            }
        }
    }

    public class PretendSteDongle : PretendUsbDongle
    {
        public PretendSteDongle() : base("STE dongle") { }

        /// <summary>The dongle hears a sensor (id in hex, pressure in bar, signal strength) and pushes the frame.</summary>
        public void SendReading(string sensorId, double pressureBar, int rssi)
        {
            var bits = new bool[112];
            void Put(int at, int width, long value)
            {
                for (var i = 0; i < width; i++) bits[at + i] = ((value >> (width - 1 - i)) & 1) == 1;
            }
            Put(0, 3, 1);
            Put(3, 32, Convert.ToUInt32(sensorId, 16));
            Put(38, 6, 12);
            Put(44, 10, (long)Math.Round((pressureBar * 1000 + 4990) / 26));
            Put(74, 6, 28);
            Put(90, 10, rssi * 100 / 322);
            var frame = new List<byte>();
            for (var i = 0; i < bits.Length; i += 8)
            {
                var b = (byte)Enumerable.Range(0, 8).Aggregate(0, (acc, k) => (acc << 1) | (bits[i + k] ? 1 : 0));
                frame.AddRange(b == 0xFF ? new byte[] { 0xFE, 0x01 } : b == 0xFE ? new byte[] { 0xFE, 0x00 } : new[] { b });
            }
            frame.Add(0xFF);
            Enqueue(frame);
        }
    }

    public class PretendLdlDongle : PretendUsbDongle
    {
        readonly Dictionary<string, string> heard = new Dictionary<string, string>();

        public PretendLdlDongle() : base("LDL dongle") { }

        /// <summary>The dongle hears a sensor (id, pressure in bar, signal strength) and keeps its latest reading.</summary>
        public void Hear(string sensorId, double pressureBar, int rssi)
        {
            lock (heard) heard[sensorId] = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}\n", sensorId, pressureBar, rssi);
        }

        /// <summary>Any request is answered with the readings heard.</summary>
        public override void Receive(byte[] data)
        {
            lock (heard) Enqueue(Encoding.ASCII.GetBytes(string.Concat(heard.Values) + "\n"));
        }
    }
}
