/*
 * Messenger message with an optional fleet new-tire id, where a string sender also serves as the
 * tire id.
 */
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Messages
{
    public class RFIDMessage : MvxMessage
    {
        public RFIDMessage(object sender, int? fleetNewTireId) : base(sender)
        {
            // Only a string sender fills TireId; any other sender leaves it null.
            if (sender is string)
            {
                TireId = (string)sender;
            }
            FleetNewTireId = fleetNewTireId;
        }

        public int? FleetNewTireId { get; set; }

        public string TireId { get; set; }
    }
}
