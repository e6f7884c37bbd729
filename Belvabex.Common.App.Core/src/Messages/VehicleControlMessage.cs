/*
 * Messenger message carrying one mounting position code, fixed at construction and readable by
 * subscribers.
 */
using MvvmCross.Plugin.Messenger;

namespace Belvabex.Common.App.Core.Messages
{
    public class VehicleControlMessage : MvxMessage
    {
        public VehicleControlMessage(object sender, string mountingPositionCode) : base(sender)
        {
            MountingPositionCode = mountingPositionCode;
        }

        public string MountingPositionCode { get; private set; }
    }
}
