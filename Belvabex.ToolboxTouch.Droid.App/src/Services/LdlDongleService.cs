using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.Hardware.Usb;

using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UsbDongle;

namespace Belvabex.ToolboxTouch.Droid.App.Services
{
	/// <summary>
	/// The LDL dongle, queried on demand for the sensor readings it holds. Without a connected
	/// dongle there are none: the list is empty and a single sensor is not found. The first commit
	/// names no format for it: a request is answered with one line per sensor, "id,pressure in
	/// bar,rssi", closed by an empty line; the pressure is handed on as text the callers parse.
	/// </summary>
	public class LdlDongleService : UsbDongleServiceBase, ILdlDongleService
	{
		const string ReadAllCommand = "S\r";
		const int Timeout = 1000;

		static readonly Lazy<LdlDongleService> instance = new Lazy<LdlDongleService>(() => new LdlDongleService());

		public static LdlDongleService Instance => instance.Value;

		LdlDongleService() : base("LDL")
		{
		}

		public Task<IEnumerable<SensorData>> GetAllSensorDetailsAsync()
		{
			var connection = Connection;
			if (!IsDongleConnected || connection == null)
			{
				return Task.FromResult<IEnumerable<SensorData>>(new List<SensorData>());
			}

			return Task.Run(() => ReadAll(connection));
		}

		public async Task<SensorData> GetSensorDetailAsync(string sensorId)
		{
			var all = await GetAllSensorDetailsAsync();
			return all.FirstOrDefault(s => string.Equals(s.SensorId, sensorId, StringComparison.OrdinalIgnoreCase));
		}

		IEnumerable<SensorData> ReadAll(UsbDeviceConnection connection)
		{
			var request = Encoding.ASCII.GetBytes(ReadAllCommand);
			var reply = new StringBuilder();
			if (connection.BulkTransfer(EndpointOut, request, request.Length, Timeout) >= 0)
			{
				var buffer = new byte[256];
				while (!reply.ToString().EndsWith("\n\n") && reply.ToString() != "\n")
				{
					var count = connection.BulkTransfer(EndpointIn, buffer, buffer.Length, Timeout);
					if (count < 0)
						break;
					reply.Append(Encoding.ASCII.GetString(buffer, 0, count));
				}
			}

			return reply.ToString()
				.Split('\n', StringSplitOptions.RemoveEmptyEntries)
				.Select(line => line.Split(','))
				.Where(fields => fields.Length == 3 && double.TryParse(fields[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
				.Select(fields => new SensorData
				{
					SensorId = fields[0],
					Pressure = double.Parse(fields[1], CultureInfo.InvariantCulture).ToString(),
					RSSI = int.TryParse(fields[2], out var rssi) ? rssi : (int?)null,
				})
				.ToList();
		}
	}
}
