/*
 * Turns a USB device permission request into a Task<bool>. A UsbDonglePermissionReceiver holding
 * the TaskCompletionSource is registered for a custom broadcast action. The USB manager is then
 * asked for permission with a pending broadcast of that same action, so the task is completed only
 * through that receiver.
 */
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Belvabex.ToolboxTouch.Droid.App.BroadcastReceivers;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Droid.App.ExtensionMethods
{
    public static class UsbManagerExtensions
    {
        /// <summary>
        /// Action name shared by the intent filter and the pending intent; the two must match for
        /// the reply to reach the receiver.
        /// </summary>
        public const string LDL_Permision = "com.belvabex.toolboxtouch.LDL_PERMISSION";

        public static Task<bool> RequestPermissionAsync(this UsbManager usbManager, UsbDevice usbDevice, Context context)
        {
            var tcs = new TaskCompletionSource<bool>();

            var receiver = new UsbDonglePermissionReceiver(tcs);
            var filter = new IntentFilter(LDL_Permision);
            // The receiver is registered before the request is sent, so it is listening when the
            // reply broadcast arrives.
            context.RegisterReceiver(receiver, filter);

            // Request code 0 and no flags.
            var permissionIntent = PendingIntent.GetBroadcast(context, 0, new Intent(LDL_Permision), 0);
            usbManager.RequestPermission(usbDevice, permissionIntent);

            return tcs.Task;
        }
    }
}
