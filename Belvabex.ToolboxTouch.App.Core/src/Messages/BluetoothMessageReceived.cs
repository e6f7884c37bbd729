/*
 * Messenger messages for received Bluetooth data: one with a string payload and one, the LE
 * variant, with sensor data.
 */
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Messages
{
    public class BluetoothMessageReceived : MvxMessage
    {
        public BluetoothMessageReceived(object sender) : base(sender)
        {
        }
        /// <summary>
        /// Assigned after construction; null until then.
        /// </summary>
        public string Message { get; set; }
    }
    public class BluetoothLEMessageReceived : MvxMessage
    {
        public BluetoothLEMessageReceived(object sender) : base(sender)
        {
        }
        /// <summary>
        /// Assigned after construction; null until then.
        /// </summary>
        public Domain.Data.SensorData sensorData { get; set; }
    }
}
