using Android.Content;
using Android.Hardware.Usb;

using Belvabex.ToolboxTouch.Droid.App.Services;

namespace Belvabex.ToolboxTouch.Droid.App.BroadcastReceivers
{
	/// <summary>
	/// Follows USB attach and detach broadcasts and lets both dongle services re-read whether their
	/// dongle is attached.
	/// </summary>
	public class UsbDongleConnectionReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			if (intent?.Action == UsbManager.ActionUsbDeviceAttached || intent?.Action == UsbManager.ActionUsbDeviceDetached)
			{
				LdlDongleService.Instance.UpdateDongleAttachStatus();
				SteDongleService.Instance.UpdateDongleAttachStatus();
			}
		}
	}
}
