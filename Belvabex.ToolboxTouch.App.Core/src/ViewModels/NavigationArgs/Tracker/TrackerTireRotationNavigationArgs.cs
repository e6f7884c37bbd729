/*
 * Hands a vehicle id and its tire inspections to a tire rotation screen.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker
{
    public class TrackerTireRotationNavigationArgs
    {
        public List<TrackedTireInspection> Inspections { get; set; }
        public int IndividualVehicleId { get; private set; }

        public TrackerTireRotationNavigationArgs(int individualVehicleId, List<TrackedTireInspection> inspections)
        {
            IndividualVehicleId = individualVehicleId;
            // A null list is replaced by a new empty list, so Inspections is not null right after
            // construction.
            Inspections = inspections ?? new List<TrackedTireInspection>();
        }
    }
}
