using System;
using System.Linq;
using System.Threading.Tasks;

using Android.Content;
using Android.Hardware.Usb;

using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UsbDongle;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;

namespace Belvabex.ToolboxTouch.Droid.App.Services
{
	/// <summary>
	/// What both USB dongles share: the dongle counts as attached while the USB manager lists a
	/// device of its product, and as connected once the user has granted access to it and its
	/// interface is claimed; its bulk endpoints carry the transfers.
	/// </summary>
	public abstract class UsbDongleServiceBase : IUsbDongleService
	{
		readonly string productName;
		bool isDongleAttached;
		bool isDongleConnected;

		protected UsbDongleServiceBase(string productName)
		{
			this.productName = productName;
		}

		protected UsbDevice Device { get; private set; }

		/// <summary>The open connection while the dongle is connected; null otherwise.</summary>
		protected UsbDeviceConnection Connection { get; private set; }

		protected UsbEndpoint EndpointIn { get; private set; }

		protected UsbEndpoint EndpointOut { get; private set; }

		public bool IsDongleConnected
		{
			get => isDongleConnected;
			protected set
			{
				if (isDongleConnected == value)
					return;
				isDongleConnected = value;
				DongleConnectionStatusChanged?.Invoke(this, value);
			}
		}

		public bool IsDongleAttached
		{
			get => isDongleAttached;
			set
			{
				if (isDongleAttached == value)
					return;
				isDongleAttached = value;
				if (!value)
				{
					DisconnectDongle();
				}
				DongleAttachedStatusChanged?.Invoke(this, value);
			}
		}

		public event EventHandler<bool> DongleConnectionStatusChanged;

		public event EventHandler<bool> DongleAttachedStatusChanged;

		static Context Context => Android.App.Application.Context;

		static UsbManager UsbManager => (UsbManager)Context.GetSystemService(Context.UsbService);

		public async Task<bool> ConnectToDongleAsync()
		{
			UpdateDongleAttachStatus();
			var device = Device;
			if (device == null)
			{
				IsDongleConnected = false;
				return false;
			}

			var usbManager = UsbManager;
			var granted = usbManager.HasPermission(device) || await usbManager.RequestPermissionAsync(device, Context);
			if (granted && Connection == null)
			{
				Open(usbManager.OpenDevice(device), device.GetInterface(0));
			}
			IsDongleConnected = Connection != null;
			return IsDongleConnected;
		}

		public void DisconnectDongle()
		{
			var connection = Connection;
			Connection = null;
			connection?.Close();
			IsDongleConnected = false;
		}

		public void UpdateDongleAttachStatus()
		{
			Device = UsbManager?.DeviceList?.Values.FirstOrDefault(d => d.ProductName?.Contains(productName) == true);
			IsDongleAttached = Device != null;
		}

		/// <summary>Called once the connection is open, on the caller's thread.</summary>
		protected virtual void OnConnectionOpened(UsbDeviceConnection connection)
		{
		}

		void Open(UsbDeviceConnection connection, UsbInterface usbInterface)
		{
			if (connection == null || !connection.ClaimInterface(usbInterface, true))
			{
				connection?.Close();
				return;
			}

			for (var i = 0; i < usbInterface.EndpointCount; i++)
			{
				var endpoint = usbInterface.GetEndpoint(i);
				if (endpoint.Direction == UsbAddressing.In)
					EndpointIn = endpoint;
				else
					EndpointOut = endpoint;
			}
			Connection = connection;
			OnConnectionOpened(connection);
		}
	}
}
