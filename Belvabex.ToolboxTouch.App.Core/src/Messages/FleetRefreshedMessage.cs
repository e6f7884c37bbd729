/*
 * Messenger message announcing that the fleet with the given id was refreshed.
 */
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Messages
{
    public class FleetRefreshedMessage : MvxMessage
    {
        public int FleetId { get; set; }

        public FleetRefreshedMessage(object sender, int fleetId) : base(sender)
        {
            FleetId = fleetId;
        }
    }
}
