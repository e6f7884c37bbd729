/*
 * Bundles a fleet id with a tracked tire so both travel together as one argument object; both are
 * set on construction and stay settable afterwards.
 */
using Belvabex.ToolboxTouch.App.Core.Utilities;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.ConvertToKnownTire
{
    public class ConvertToKnownTireArgs
    {
        public ConvertToKnownTireArgs(int fleetId, TrackedTire tire)
        {
            FleetId = fleetId;
            Tire = tire;
        }

        public int FleetId { get; set; }

        public TrackedTire Tire { get; set; }
    }
}
