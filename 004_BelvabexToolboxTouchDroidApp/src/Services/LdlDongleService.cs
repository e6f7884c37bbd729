using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UsbDongle;

namespace Belvabex.ToolboxTouch.Droid.App.Services
{
	/// <summary>
	/// The LDL dongle, queried on demand for the sensor readings it holds. Without a connected
	/// dongle there are none: the list is empty and a single sensor is not found.
	/// </summary>
	public class LdlDongleService : UsbDongleServiceBase, ILdlDongleService
	{
		static readonly Lazy<LdlDongleService> instance = new Lazy<LdlDongleService>(() => new LdlDongleService());

		public static LdlDongleService Instance => instance.Value;

		readonly List<SensorData> readings = new List<SensorData>();

		LdlDongleService()
		{
		}

		public Task<IEnumerable<SensorData>> GetAllSensorDetailsAsync()
		{
			IEnumerable<SensorData> all = IsDongleConnected ? readings.ToList() : new List<SensorData>();
			return Task.FromResult(all);
		}

		public async Task<SensorData> GetSensorDetailAsync(string sensorId)
		{
			var all = await GetAllSensorDetailsAsync();
			return all.FirstOrDefault(s => string.Equals(s.SensorId, sensorId, StringComparison.OrdinalIgnoreCase));
		}
	}
}
