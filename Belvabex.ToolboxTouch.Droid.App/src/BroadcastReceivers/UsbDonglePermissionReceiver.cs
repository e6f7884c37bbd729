using System.Threading.Tasks;

using Android.Content;
using Android.Hardware.Usb;

namespace Belvabex.ToolboxTouch.Droid.App.BroadcastReceivers
{
	/// <summary>
	/// Receives the answer to one USB permission request, completes the waiting task with it and
	/// unregisters itself.
	/// </summary>
	public class UsbDonglePermissionReceiver : BroadcastReceiver
	{
		readonly TaskCompletionSource<bool> completionSource;

		public UsbDonglePermissionReceiver(TaskCompletionSource<bool> completionSource)
		{
			this.completionSource = completionSource;
		}

		public override void OnReceive(Context context, Intent intent)
		{
			var granted = intent?.GetBooleanExtra(UsbManager.ExtraPermissionGranted, false) ?? false;
			context?.UnregisterReceiver(this);
			completionSource.TrySetResult(granted);
		}
	}
}
