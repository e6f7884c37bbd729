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
	/// device, and as connected once the user has granted access to it.
	/// </summary>
	public abstract class UsbDongleServiceBase : IUsbDongleService
	{
		bool isDongleAttached;
		bool isDongleConnected;

		protected UsbDevice Device { get; private set; }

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
			IsDongleConnected = granted;
			return granted;
		}

		public void DisconnectDongle()
		{
			IsDongleConnected = false;
		}

		public void UpdateDongleAttachStatus()
		{
			Device = UsbManager?.DeviceList?.Values.FirstOrDefault();
			IsDongleAttached = Device != null;
		}
	}
}
