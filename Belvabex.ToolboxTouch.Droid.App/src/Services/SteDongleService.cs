using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.Hardware.Usb;

using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UsbDongle;

using MvvmCross;

namespace Belvabex.ToolboxTouch.Droid.App.Services
{
	/// <summary>
	/// The STE dongle pushes its readings; each one is handed on through DataReceived while the
	/// dongle is connected. The first commit names no framing: a frame is taken to end at the byte FF,
	/// which the decoder's escapes (FE 01 for FF, FE 00 for FE) keep out of a frame; its bytes go to the
	/// decoder as hex text.
	/// </summary>
	public class SteDongleService : UsbDongleServiceBase, ISteDongleService
	{
		const byte FrameEnd = 0xFF;
		const int ReadTimeout = 500;

		static readonly Lazy<SteDongleService> instance = new Lazy<SteDongleService>(() => new SteDongleService());

		public static SteDongleService Instance => instance.Value;

		SteDongleService() : base("STE")
		{
		}

		public event EventHandler<SensorData> DataReceived;

		protected override void OnConnectionOpened(UsbDeviceConnection connection)
		{
			var endpoint = EndpointIn;
			Task.Run(() => ReadFrames(connection, endpoint));
		}

		/// <summary>Reads the dongle's bytes for as long as this connection is the open one.</summary>
		void ReadFrames(UsbDeviceConnection connection, UsbEndpoint endpoint)
		{
			var decoder = Mvx.IoCProvider.Resolve<ISteSensorDataDecoder>();
			var frame = new List<byte>();
			var buffer = new byte[64];
			while (Connection == connection)
			{
				var count = connection.BulkTransfer(endpoint, buffer, buffer.Length, ReadTimeout);
				for (var i = 0; i < count; i++)
				{
					if (buffer[i] != FrameEnd)
					{
						frame.Add(buffer[i]);
						continue;
					}

					var sensorData = decoder.DecodeSensorData(string.Concat(frame.Select(b => b.ToString("X2"))));
					frame.Clear();
					if (sensorData != null)
					{
						DataReceived?.Invoke(this, sensorData);
					}
				}
			}
		}
	}
}
