/*
 * Generic messenger message whose sender is itself the new sensor data, exposed read-only.
 */
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Messages
{
    public class TirematicsSensorMessage<T> : MvxMessage
    {
        public TirematicsSensorMessage(T sender) : base(sender)
        {
            NewSensorData = sender;
        }

        public T NewSensorData { get; }
    }
}
