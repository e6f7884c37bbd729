using System;

using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UsbDongle;

namespace Belvabex.ToolboxTouch.Droid.App.Services
{
	/// <summary>
	/// The STE dongle pushes its readings; each one is handed on through DataReceived while the
	/// dongle is connected.
	/// </summary>
	public class SteDongleService : UsbDongleServiceBase, ISteDongleService
	{
		static readonly Lazy<SteDongleService> instance = new Lazy<SteDongleService>(() => new SteDongleService());

		public static SteDongleService Instance => instance.Value;

		SteDongleService()
		{
		}

		public event EventHandler<SensorData> DataReceived;
	}
}
